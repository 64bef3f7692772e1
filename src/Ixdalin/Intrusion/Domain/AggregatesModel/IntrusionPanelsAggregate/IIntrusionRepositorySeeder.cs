namespace Ixdalin.Intrusion.Domain.AggregatesModel.IntrusionPanelsAggregate {
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Supplies the panels that the intrusion context starts with; the library's caller hands it in.
    /// </summary>
    public interface IIntrusionRepositorySeeder {
        Task<IEnumerable<IntrusionPanel>> GetInitialDataAsync();
    }
}
