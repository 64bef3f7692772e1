namespace Ixdalin.Intrusion.Domain.Events.IntrusionPanel {
    using Ixdalin.Intrusion.Domain.AggregatesModel.IntrusionPanelsAggregate;

    /// <summary>
    /// A user of a panel was deleted.
    /// </summary>
    public class PanelUserDeletedDomainEvent : DomainEvent {
        public IntrusionUser PanelUser { get; set; }
    }
}
