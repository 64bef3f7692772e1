namespace Ixdalin.Intrusion.Domain.AggregatesModel.IntrusionPanelsAggregate {
    using System;

    /// <summary>
    /// A user of an intrusion panel, equal to another with the same Id and Name.
    /// </summary>
    public class IntrusionUser {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public override bool Equals(object obj) {
            return obj is IntrusionUser user && this.Id == user.Id && this.Name == user.Name;
        }

        public override int GetHashCode() {
            return HashCode.Combine(this.Id, this.Name);
        }
    }
}
