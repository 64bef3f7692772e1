namespace Ixdalin.Intrusion.Domain.Events {
    using System;

    using MediatR;

    /// <summary>
    /// A change to a panel, published through the mediator.
    /// </summary>
    public abstract class DomainEvent : INotification {
        public Guid PanelId { get; set; }
    }
}
