/*
 * Publishes every given notification through the mediator at once and returns a task that
 * completes when all the publishes finish and faults if any of them fails; an empty sequence
 * completes immediately.
 */
namespace Ixdalin.Intrusion.Infrastructure.Extensions {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using MediatR;

    public static class MediatorExtension {
        public static Task PublishAsync(this IMediator mediator, IEnumerable<INotification> domainEvents) {
            if (mediator == null) {
                throw new ArgumentNullException(nameof(mediator));
            }

            if (domainEvents == null) {
                throw new ArgumentNullException(nameof(domainEvents));
            }

            return Task.WhenAll(domainEvents.Select(domainEvent => mediator.Publish(domainEvent)));
        }
    }
}
