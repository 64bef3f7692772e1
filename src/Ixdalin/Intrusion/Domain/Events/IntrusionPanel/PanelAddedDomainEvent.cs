namespace Ixdalin.Intrusion.Domain.Events.IntrusionPanel {
    /// <summary>
    /// A panel was added.
    /// </summary>
    public class PanelAddedDomainEvent : DomainEvent {
    }
}
