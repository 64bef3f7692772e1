namespace Ixdalin.Intrusion.Domain.Common {
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// A unit of work that saves all of its entities at once.
    /// </summary>
    public interface IUnitOfWork {
        Task<OperationResult> SaveEntitiesAsync(CancellationToken cancellationToken = default);
    }
}
