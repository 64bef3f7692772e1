namespace Ixdalin.Intrusion.Domain.Events.IntrusionPanel {
    /// <summary>
    /// A panel was flagged as not referenced.
    /// </summary>
    public class PanelNotReferencedDomainEvent : DomainEvent {
    }
}
