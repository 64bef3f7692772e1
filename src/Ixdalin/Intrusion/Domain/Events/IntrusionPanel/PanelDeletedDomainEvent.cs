namespace Ixdalin.Intrusion.Domain.Events.IntrusionPanel {
    /// <summary>
    /// A panel was deleted.
    /// </summary>
    public class PanelDeletedDomainEvent : DomainEvent {
    }
}
