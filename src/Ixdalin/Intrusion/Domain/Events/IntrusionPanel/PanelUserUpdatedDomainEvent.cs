namespace Ixdalin.Intrusion.Domain.Events.IntrusionPanel {
    using Ixdalin.Intrusion.Domain.AggregatesModel.IntrusionPanelsAggregate;

    /// <summary>
    /// A user of a panel was updated.
    /// </summary>
    public class PanelUserUpdatedDomainEvent : DomainEvent {
        public IntrusionUser PanelUser { get; set; }
    }
}
