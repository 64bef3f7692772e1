namespace Ixdalin.Intrusion.Domain.Events.IntrusionPanel {
    using Ixdalin.Intrusion.Domain.AggregatesModel.IntrusionPanelsAggregate;

    /// <summary>
    /// A user of a panel was added.
    /// </summary>
    public class PanelUserAddedDomainEvent : DomainEvent {
        public IntrusionUser PanelUser { get; set; }
    }
}
