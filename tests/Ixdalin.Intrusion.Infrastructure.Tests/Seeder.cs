/*
 * Returns exactly the panels passed to the constructor, in that order, so each test picks its own
 * starting data. The same array instance is handed out on every call.
 */
namespace Ixdalin.Intrusion.Infrastructure.Tests {
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using Ixdalin.Intrusion.Domain.AggregatesModel.IntrusionPanelsAggregate;

    /// <summary>
    /// Seeds the context with the panels it is given.
    /// </summary>
    public class Seeder : IIntrusionRepositorySeeder {
        private readonly IntrusionPanel[] _panels;

        public Seeder(params IntrusionPanel[] panels) {
            this._panels = panels;
        }

        public Task<IEnumerable<IntrusionPanel>> GetInitialDataAsync() {
            return Task.FromResult<IEnumerable<IntrusionPanel>>(this._panels);
        }
    }
}
