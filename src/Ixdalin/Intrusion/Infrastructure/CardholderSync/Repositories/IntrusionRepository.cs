/*
 * Keeps intrusion panels in the context's Panels collection and runs every change through a
 * one-slot semaphore. Add, update, not-referenced and delete each do their lookup and change
 * inside ExecuteInLockedScopeAsync, so only one runs at a time. Adds and removes also lock the
 * collection, so GetAll's snapshot is taken between them. Reads skip the semaphore.
 */
namespace Ixdalin.Intrusion.Infrastructure.CardholderSync.Repositories {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Ixdalin.Intrusion.Domain.AggregatesModel.IntrusionPanelsAggregate;
    using Ixdalin.Intrusion.Domain.Common;

    public class IntrusionRepository : IIntrusionRepository {
        /// <summary>
        /// An initial and maximum count of 1 makes this a mutual-exclusion lock shared by all
        /// writes on this instance.
        /// </summary>
        private readonly SemaphoreSlim _lock;

        private readonly IntrusionContext _context;

        public IntrusionRepository(IntrusionContext context) {
            this._context = context ?? throw new ArgumentNullException(nameof(context));
            this._lock = new SemaphoreSlim(1, 1);
        }

        public IUnitOfWork UnitOfWork => this._context;

        public Task AddRangeAsync(IEnumerable<IntrusionPanel> panels) {
            if (panels == null) {
                throw new ArgumentNullException(nameof(panels));
            }

            // Each panel starts its own AddAsync, and the semaphore still runs them one at a time.
            // A duplicate Id makes the returned task fault while the other panels are still added.
            // An empty sequence completes at once.
            return Task.WhenAll(panels.Select(panel => this.AddAsync(panel)));
        }

        public async Task<IntrusionPanel> AddAsync(IntrusionPanel panel) {
            if (panel == null) {
                throw new ArgumentNullException(nameof(panel));
            }

            await this.ExecuteInLockedScopeAsync(() => {
                // The Id check and the add happen under the same semaphore hold, so two concurrent
                // adds of one Id cannot both pass it.
                if (this._context.Panels.Any(x => x.Id == panel.Id)) {
                    throw new ArgumentException(nameof(panel));
                }

                // The clone, after NewPanel, is what is stored, while the method returns the
                // caller's own instance rather than the stored one.
                var p = (IntrusionPanel)panel.Clone();
                p.NewPanel();
                lock (this._context.Panels) {
                    this._context.Panels.Add(p);
                }
                return Task.CompletedTask;
            });
            return panel;
        }

        public Task NotReferencedAsync(IntrusionPanel panel) {
            if (panel == null) {
                throw new ArgumentNullException(nameof(panel));
            }

            return this.ExecuteInLockedScopeAsync(() => {
                var p = this._context.Panels.FirstOrDefault(x => x.Id == panel.Id);
                if (p == null) {
                    throw new ArgumentException(nameof(panel));
                }

                p.NotReferenced();
                return Task.CompletedTask;
            });
        }

        public async Task<bool> UpdateAsync(IntrusionPanel panel) {
            if (panel == null) {
                throw new ArgumentNullException(nameof(panel));
            }

            var result = false;
            await this.ExecuteInLockedScopeAsync(() => {
                var p = this._context.Panels.FirstOrDefault(x => x.Id == panel.Id);

                if (p == null) {
                    throw new ArgumentException(nameof(panel));
                }

                // UpdatePanel runs on the stored panel with the incoming one as its argument, and
                // its bool is returned after the semaphore is released.
                result = p.UpdatePanel(panel);
                return Task.CompletedTask;
            });
            return result;
        }

        public Task DeleteAsync(Guid panelId) {
            return this.ExecuteInLockedScopeAsync(() => {
                // An unknown Id leaves the collection unchanged and completes normally, unlike
                // update and not-referenced, which throw ArgumentException. SingleOrDefault throws
                // if more than one panel shares the Id.
                var panel = this._context.Panels.SingleOrDefault(p => p.Id == panelId);

                if (panel != null) {
                    lock (this._context.Panels) {
                        this._context.Panels.Remove(panel);
                    }
                }

                return Task.CompletedTask;
            });
        }

        public Task<IntrusionPanel> GetAsync(Guid panelId) {
            // Reads without waiting for a write to finish and returns a copy, so callers cannot
            // change the stored panel.
            var panel = this.GetAll().FirstOrDefault(p => p.Id == panelId);
            return Task.FromResult(panel == null ? null : (IntrusionPanel)panel.Clone());
        }

        public IEnumerable<IntrusionPanel> GetAll() {
            // Takes a snapshot list under the lock that adds and removes take, so enumerating it
            // is not affected by later adds or removes.
            lock (this._context.Panels) {
                return this._context.Panels.ToList().AsQueryable();
            }
        }

        private async Task ExecuteInLockedScopeAsync(Func<Task> callback) {
            await this._lock.WaitAsync();
            try {
                // The finally releases the semaphore even when the callback throws, so a rejected
                // add or update does not block later calls.
                await callback.Invoke();
            } finally {
                this._lock.Release();
            }
        }
    }
}
