namespace Ixdalin.Intrusion.Domain.AggregatesModel.IntrusionPanelsAggregate {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Ixdalin.Intrusion.Domain.Events.IntrusionPanel;

    using MediatR;

    using Newtonsoft.Json;

    /// <summary>
    /// An intrusion panel with its users. Panels are the same entity when their Ids are equal.
    /// </summary>
    public class IntrusionPanel : ICloneable {
        private List<INotification> _domainEvents;

        public Guid Id { get; set; }

        public IList<IntrusionUser> Users { get; } = new List<IntrusionUser>();

        /// <summary>
        /// Gets the events recorded since they were last cleared; null until one is recorded.
        /// </summary>
        [JsonIgnore]
        public IReadOnlyCollection<INotification> DomainEvents => this._domainEvents?.AsReadOnly();

        public void NewPanel() {
            this.AddDomainEvent(new PanelAddedDomainEvent() { PanelId = this.Id });
        }

        public void NotReferenced() {
            this.AddDomainEvent(new PanelNotReferencedDomainEvent() { PanelId = this.Id });
        }

        /// <summary>
        /// Takes copies of the given panel's users.
        /// </summary>
        /// <returns>False, with nothing changed, when the users are the same already.</returns>
        public bool UpdatePanel(IntrusionPanel panel) {
            if (this.Users.SequenceEqual(panel.Users)) {
                return false;
            }

            this.Users.Clear();
            CopyUsers(panel.Users, this.Users);
            return true;
        }

        public void ClearDomainEvents() {
            this._domainEvents?.Clear();
        }

        public object Clone() {
            var panel = new IntrusionPanel() { Id = this.Id };
            CopyUsers(this.Users, panel.Users);
            return panel;
        }

        public override bool Equals(object obj) {
            return obj is IntrusionPanel panel && this.Id == panel.Id;
        }

        public override int GetHashCode() {
            return this.Id.GetHashCode();
        }

        private static void CopyUsers(IEnumerable<IntrusionUser> source, IList<IntrusionUser> target) {
            foreach (var user in source) {
                target.Add(new IntrusionUser() { Id = user.Id, Name = user.Name });
            }
        }

        private void AddDomainEvent(INotification domainEvent) {
            this._domainEvents ??= new List<INotification>();
            this._domainEvents.Add(domainEvent);
        }
    }
}
