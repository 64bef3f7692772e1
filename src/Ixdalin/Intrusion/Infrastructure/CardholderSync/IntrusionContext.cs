using Ixdalin.Intrusion.Domain.AggregatesModel.IntrusionPanelsAggregate;
using Ixdalin.Intrusion.Domain.Common;
using Ixdalin.Intrusion.Domain.Events;
using Ixdalin.Intrusion.Domain.Events.IntrusionPanel;
using Ixdalin.Intrusion.Infrastructure.Extensions;
using MediatR;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Ixdalin.Intrusion.Infrastructure.CardholderSync
{

    /// <summary>
    /// The intrusion domain context, holding all domain entities.
    /// </summary>
    public class IntrusionContext : IUnitOfWork, IDisposable
    {

        /// <summary>
        /// Mediator for the command pattern.
        /// </summary>
        private readonly IMediator _mediator;

        /// <summary>
        /// Denotes if this instance was disposed of already.
        /// </summary>
        private bool _disposedValue;

        /// <summary>
        /// The panels snapshot.
        /// </summary>
        private string _snapshot;

        /// <summary>
        /// Gets a list of all panels.
        /// </summary>
        /// <value>The panels.</value>
        public ICollection<IntrusionPanel> Panels { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="IntrusionContext"/> class.
        /// </summary>
        /// <param name="mediator">The mediator.</param>
        /// <param name="repositorySeeder">The repository seeder.</param>
        /// <exception cref="ArgumentNullException">The mediator or the repository seeder is null.</exception>
        public IntrusionContext(
            IMediator mediator,
            IIntrusionRepositorySeeder repositorySeeder)
        {
            if (repositorySeeder is null)
            {
                throw new ArgumentNullException(nameof(repositorySeeder));
            }

            _mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
            _disposedValue = false;

            // Blocks on the seeder so construction finishes with data loaded. ToList gives a
            // mutable list that the Rollback methods clear and refill.
            Panels = repositorySeeder.GetInitialDataAsync().GetAwaiter().GetResult().ToList();

            // The first snapshot is the seeded state, so the first save reports changes relative
            // to the loaded data.
            TakeSnapshot();
        }

        /// <summary>
        /// Saves all entities in the context to the data store.
        /// </summary>
        /// <param name="cancellationToken">A cancellation token.</param>
        /// <returns>True when the transaction was persisted successfully.</returns>
        public async Task<OperationResult> SaveEntitiesAsync(CancellationToken cancellationToken = default)
        {
            IEnumerable<DomainEvent> domainEvents;

            try
            {
                // ToList runs the lazy iterator now, under the lock that changes to Panels take.
                // SaveChangesAsync replaces the snapshot, and a diff evaluated after that would
                // compare the panels with themselves.
                lock (Panels)
                {
                    domainEvents = CollectDomainEvents().ToList();
                }

                // The snapshot is replaced only after publishing, so if publishing throws, the
                // Rollback in the catch restores the last saved state.
                await _mediator.PublishAsync(domainEvents);
                await SaveChangesAsync(cancellationToken);
            }
            catch (Exception ex)
            {
                Rollback();
                return OperationResult.FailureResult(HttpStatusCode.InternalServerError, ex);
            }

            // Events are cleared only after a successful save and publish. On failure the
            // Rollback has already replaced the panels with those of the last snapshot.
            ClearDomainEvents(domainEvents);

            return OperationResult.SuccessResult;
        }

        /// <summary>
        /// Rolls back all unsaved changes after checking that the given panel exists.
        /// </summary>
        /// <param name="panelId">The panel identifier.</param>
        /// <exception cref="ArgumentException">Invalid panel id!</exception>
        public void Rollback(Guid panelId)
        {
            // The id is only validated here. Every panel is rolled back, not just this one.
            if (Panels.FirstOrDefault(x => x.Id == panelId) is null)
            {
                throw new ArgumentException(nameof(panelId));
            }

            Rollback();
        }

        /// <summary>
        /// Rolls back all unsaved changes.
        /// </summary>
        public void Rollback()
        {
            lock (Panels)
            {
                Panels.Clear();

                // The snapshot yields new deserialized instances. Panel references held elsewhere
                // stop being part of Panels after this.
                foreach (var panel in GetSnapshot())
                {
                    Panels.Add(panel);
                }
            }
        }

        /// <summary>
        /// Rolls back all unsaved changes.
        /// </summary>
        /// <param name="panel">The panel to roll back.</param>
        /// <exception cref="ArgumentNullException">panel.</exception>
        public void Rollback(IntrusionPanel panel)
        {
            if (panel is null)
            {
                throw new ArgumentNullException(nameof(panel));
            }

            lock (Panels)
            {
                // If the panel has no snapshot entry, it is removed and nothing replaces it.
                Panels.Remove(panel);
                // Deserializes the whole snapshot to find one panel.
                var snapshotPanel = GetSnapshot().FirstOrDefault(x => x.Id == panel.Id);

                if (snapshotPanel != null)
                {
                    Panels.Add(snapshotPanel);
                }
            }
        }

        /// <summary>
        /// Collects all changes since loading the panels.
        /// </summary>
        /// <returns>Collection of domain events.</returns>
        public IEnumerable<DomainEvent> CollectDomainEvents()
        {
            // Events recorded on the panels themselves come first, then panel deletions, then
            // per-panel user diffs.
            foreach (var domainEvent in Panels
                .Where(x => !(x.DomainEvents is null))
                .SelectMany(x => x.DomainEvents)
                .Cast<DomainEvent>()
                .Where(x => x != null))
            {
                yield return domainEvent;
            }

            var snapshot = GetSnapshot();

            foreach (var snapshotPanel in snapshot)
            {
                if (!Panels.Any(x => x.Id == snapshotPanel.Id))
                {
                    yield return new PanelDeletedDomainEvent() { PanelId = snapshotPanel.Id };
                }
            }

            foreach (var panel in Panels)
            {
                // A panel missing from the snapshot has every user reported as added. No
                // panel-added event comes from this diff.
                var snapshotPanelUsers = snapshot.FirstOrDefault(x => x.Id == panel.Id)?.Users ?? new List<IntrusionUser>();

                foreach (var domainEvent in CollectDomainEvents(panel, panel.Users, snapshotPanelUsers))
                {
                    yield return domainEvent;
                }
            }
        }

        /// <summary>
        /// Collects domain events.
        /// </summary>
        /// <param name="panel">The panel.</param>
        /// <param name="panelUsers">The panel users.</param>
        /// <param name="snapshotUsers">The snapshot's users.</param>
        /// <returns>Domain events.</returns>
        private IEnumerable<DomainEvent> CollectDomainEvents(
            IntrusionPanel panel,
            IList<IntrusionUser> panelUsers,
            IList<IntrusionUser> snapshotUsers)
        {
            // ToDictionary throws on duplicate user ids. That exception escapes the enumeration
            // and ends up in SaveEntitiesAsync's catch.
            var dictSnapshotUsers = snapshotUsers.ToDictionary(u => u.Id);

            foreach (var panelUser in panelUsers)
            {
                if (!dictSnapshotUsers.ContainsKey(panelUser.Id))
                {
                    yield return new PanelUserAddedDomainEvent() { PanelId = panel.Id, PanelUser = panelUser };
                }
            }

            var dictPanelUsers = panelUsers.ToDictionary(u => u.Id);

            foreach (var snapshotUser in snapshotUsers)
            {
                if (dictPanelUsers.TryGetValue(snapshotUser.Id, out var panelUser))
                {
                    // Snapshot users are freshly deserialized objects. This reports only real
                    // changes if IntrusionUser's Equals compares by value. With reference equality
                    // every existing user would count as updated.
                    if (!Equals(panelUser, snapshotUser))
                    {
                        yield return new PanelUserUpdatedDomainEvent() { PanelId = panel.Id, PanelUser = panelUser };
                    }
                }
                else
                {
                    yield return new PanelUserDeletedDomainEvent() { PanelId = panel.Id, PanelUser = snapshotUser };
                }
            }
        }

        /// <summary>
        /// Clears the domain events from the panels.
        /// </summary>
        /// <param name="domainEvents">The domain events.</param>
        private void ClearDomainEvents(IEnumerable<DomainEvent> domainEvents)
        {
            if (domainEvents is null)
            {
                return;
            }

            // Only the PanelId keys are used. Every panel with at least one event is cleared,
            // including panels whose only events came from the snapshot diff.
            var dictDomainEvents = domainEvents
                .GroupBy(x => x.PanelId)
                .ToDictionary(x => x.Key, y => y.ToList());

            // ToList iterates a copy of the panel list.
            foreach (var panel in Panels.ToList().Where(x => dictDomainEvents.ContainsKey(x.Id)))
            {
                panel.ClearDomainEvents();
            }
        }

        /// <summary>
        /// Saves all open changes to the local repository.
        /// In this case saving means taking a snapshot of the current panels collection.
        /// </summary>
        /// <param name="cancellationToken">A cancellation token.</param>
        private Task SaveChangesAsync(CancellationToken cancellationToken)
        {
            TakeSnapshot();

            return Task.CompletedTask;
        }

        /// <summary>
        /// Takes a snapshot of the panels.
        /// </summary>
        private void TakeSnapshot()
        {
            lock (Panels)
            {
                // Serializes the whole panel collection. A change made while this runs waits on
                // the same lock.
                _snapshot = JsonConvert.SerializeObject(Panels);
            }
        }

        /// <summary>
        /// Gets the snapshot.
        /// </summary>
        /// <returns>The last snapshot.</returns>
        private IEnumerable<IntrusionPanel> GetSnapshot()
        {
            lock (Panels)
            {
                // A null snapshot, as after Dispose, reads as no panels. Every current panel and
                // user would then diff as added.
                return _snapshot == null
                    ? new List<IntrusionPanel>()
                    : JsonConvert.DeserializeObject<List<IntrusionPanel>>(_snapshot);
            }
        }

        #region IDisposable Support

        /// <summary>
        /// Public dispose method.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Internal dispose method.
        /// </summary>
        /// <param name="disposing">Denotes whether the object is disposed or not.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    _snapshot = null;
                }
                _disposedValue = true;
            }
        }
        #endregion
    }
}
