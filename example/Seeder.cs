/*
 * Supplies the example's starting data: an office panel with Alice and Bob, and a warehouse panel
 * with Carol. Program uses the two static Ids to read the office and to delete the warehouse.
 */
namespace Ixdalin.Intrusion.Infrastructure.Example {
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using Ixdalin.Intrusion.Domain.AggregatesModel.IntrusionPanelsAggregate;

    /// <summary>
    /// Seeds the context with two panels and their users.
    /// </summary>
    public class Seeder : IIntrusionRepositorySeeder {
        /// <summary>
        /// Set once, when the class is first used, so every call builds panels with these same Ids.
        /// User Ids are new on each call.
        /// </summary>
        public static readonly Guid OfficeId = Guid.NewGuid();

        public static readonly Guid WarehouseId = Guid.NewGuid();

        public Task<IEnumerable<IntrusionPanel>> GetInitialDataAsync() {
            var office = new IntrusionPanel() { Id = OfficeId };
            office.Users.Add(new IntrusionUser() { Id = Guid.NewGuid(), Name = "Alice" });
            office.Users.Add(new IntrusionUser() { Id = Guid.NewGuid(), Name = "Bob" });

            var warehouse = new IntrusionPanel() { Id = WarehouseId };
            warehouse.Users.Add(new IntrusionUser() { Id = Guid.NewGuid(), Name = "Carol" });

            // There is nothing to await, so the data is wrapped in a completed task; the office
            // comes first.
            return Task.FromResult<IEnumerable<IntrusionPanel>>(new[] { office, warehouse });
        }
    }
}
