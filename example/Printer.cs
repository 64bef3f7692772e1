/*
 * Writes one console line for each domain event published through the mediator. The line gives the
 * event's type name and panel Id, and it adds the user's Id and Name for the three user events.
 * This open generic handler is registered by the example's assembly scan.
 */
namespace Ixdalin.Intrusion.Infrastructure.Example {
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    using Ixdalin.Intrusion.Domain.Events;
    using Ixdalin.Intrusion.Domain.Events.IntrusionPanel;

    using MediatR;

    /// <summary>
    /// Prints each published domain event with its panel and, for user events, the user.
    /// </summary>
    public class Printer<T> : INotificationHandler<T> where T : DomainEvent {
        public Task Handle(T notification, CancellationToken cancellationToken) {
            // Only the added, updated and deleted user events carry a PanelUser. Every other event
            // maps to null, so the shorter line is printed.
            var user = notification switch {
                PanelUserAddedDomainEvent e => e.PanelUser,
                PanelUserUpdatedDomainEvent e => e.PanelUser,
                PanelUserDeletedDomainEvent e => e.PanelUser,
                _ => null,
            };

            // typeof(T).Name is the closed event type; for example, Printer<PanelAddedDomainEvent>
            // prints "PanelAddedDomainEvent panel <id>".
            Console.WriteLine(user == null
                ? $"{typeof(T).Name} panel {notification.PanelId}"
                : $"{typeof(T).Name} panel {notification.PanelId} user {user.Id} {user.Name}");
            // The work is synchronous, so an already completed task is returned.
            return Task.CompletedTask;
        }
    }
}
