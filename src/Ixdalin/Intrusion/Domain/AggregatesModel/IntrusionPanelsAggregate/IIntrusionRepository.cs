/*
 * Declares the panel store's operations: add one or many, flag a panel not referenced, replace its
 * users, delete by Id, and read one or all. The save is reached through UnitOfWork.
 */
namespace Ixdalin.Intrusion.Domain.AggregatesModel.IntrusionPanelsAggregate {
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using Ixdalin.Intrusion.Domain.Common;

    /// <summary>
    /// Adds, flags, updates, deletes and reads intrusion panels.
    /// </summary>
    public interface IIntrusionRepository {
        IUnitOfWork UnitOfWork { get; }

        Task AddRangeAsync(IEnumerable<IntrusionPanel> panels);

        Task<IntrusionPanel> AddAsync(IntrusionPanel panel);

        Task NotReferencedAsync(IntrusionPanel panel);

        /// <summary>
        /// The tests expect false when the users already match.
        /// </summary>
        Task<bool> UpdateAsync(IntrusionPanel panel);

        Task DeleteAsync(Guid panelId);

        /// <summary>
        /// The tests expect a copy back, and null for an unknown Id.
        /// </summary>
        Task<IntrusionPanel> GetAsync(Guid panelId);

        IEnumerable<IntrusionPanel> GetAll();
    }
}
