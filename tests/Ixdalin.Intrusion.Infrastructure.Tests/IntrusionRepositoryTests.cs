/*
 * Tests IntrusionRepository and IntrusionContext against a MediatR container whose Recorder
 * handlers push every published event into a shared queue. xUnit makes a new instance per test, so
 * each test starts from a fresh context seeded with panel A (Ann, Bob) and panel B (Cid). Each
 * test calls repository methods and saves through UnitOfWork. It then compares the queued events,
 * rendered as strings, with the expected ones in any order, and checks stored panels after saves
 * and rollbacks.
 */
namespace Ixdalin.Intrusion.Infrastructure.Tests {
    using System;
    using System.Collections.Concurrent;
    using System.Linq;
    using System.Net;
    using System.Threading.Tasks;

    using Ixdalin.Intrusion.Domain.AggregatesModel.IntrusionPanelsAggregate;
    using Ixdalin.Intrusion.Domain.Common;
    using Ixdalin.Intrusion.Domain.Events;
    using Ixdalin.Intrusion.Domain.Events.IntrusionPanel;
    using Ixdalin.Intrusion.Infrastructure.CardholderSync;
    using Ixdalin.Intrusion.Infrastructure.CardholderSync.Repositories;

    using MediatR;

    using Microsoft.Extensions.DependencyInjection;

    using Xunit;

    public class IntrusionRepositoryTests {
        /// <summary>
        /// Registered as a singleton so that every Recorder the container builds writes to this one
        /// queue.
        /// </summary>
        private readonly ConcurrentQueue<DomainEvent> _published = new ConcurrentQueue<DomainEvent>();

        private readonly Guid _panelA = Guid.NewGuid();

        private readonly Guid _panelB = Guid.NewGuid();

        private readonly IntrusionContext _context;

        private readonly IntrusionRepository _repository;

        public IntrusionRepositoryTests() {
            var services = new ServiceCollection();
            services.AddSingleton(this._published);
            // The scan picks up Recorder<T> for each domain event type.
            services.AddMediatR(cfg => cfg.RegisterServicesFromAssemblyContaining<IntrusionRepositoryTests>());
            var mediator = services.BuildServiceProvider().GetRequiredService<IMediator>();

            // Panels are seeded in the order A then B, and the tests expect GetAll to keep that
            // order.
            this._context = new IntrusionContext(mediator, new Seeder(Panel(this._panelA, "Ann", "Bob"), Panel(this._panelB, "Cid")));
            this._repository = new IntrusionRepository(this._context);
        }

        [Fact]
        public async Task LoadsAndReadsPanels() {
            Assert.Equal(new[] { this._panelA, this._panelB }, this._repository.GetAll().Select(p => p.Id));

            // Clearing the returned copy must leave the stored panel A with its two users.
            var copy = await this._repository.GetAsync(this._panelA);
            copy.Users.Clear();
            Assert.Equal(2, this.Users(this._panelA).Length);

            Assert.Null(await this._repository.GetAsync(Guid.NewGuid()));
        }

        [Fact]
        public async Task AddsPanelsAndPublishesThemWithTheirUsers() {
            var panel = Panel(Guid.NewGuid(), "Dan", "Eve");
            // AddAsync returns the same instance and leaves no events on it. The save still
            // publishes one added event for the panel plus one per user.
            Assert.Same(panel, await this._repository.AddAsync(panel));
            Assert.Null(panel.DomainEvents);

            await this.SaveAsync();
            this.AssertPublished(
                Event<PanelAddedDomainEvent>(panel.Id),
                Event<PanelUserAddedDomainEvent>(panel.Id, "Dan"),
                Event<PanelUserAddedDomainEvent>(panel.Id, "Eve"));

            // An Id that is already stored is rejected.
            await Assert.ThrowsAsync<ArgumentException>(() => this._repository.AddAsync(Panel(this._panelA)));
            var fresh = Panel(Guid.NewGuid());
            // B is a duplicate and fresh is new: the call throws, yet fresh is expected to be
            // stored, so the range is not all-or-nothing.
            await Assert.ThrowsAsync<ArgumentException>(() => this._repository.AddRangeAsync(new[] { Panel(this._panelB), fresh }));
            Assert.Contains(this._repository.GetAll(), p => p.Id == fresh.Id);
        }

        [Fact]
        public async Task UpdatesUsersAndPublishesOnlyTheChangedOnes() {
            var panel = await this._repository.GetAsync(this._panelA);
            // Renaming Ann, removing Bob and adding Dan should publish exactly one event of each
            // user kind.
            panel.Users[0].Name = "Ann2";
            panel.Users.RemoveAt(1);
            panel.Users.Add(User("Dan"));

            Assert.True(await this._repository.UpdateAsync(panel));
            await this.SaveAsync();
            this.AssertPublished(
                Event<PanelUserUpdatedDomainEvent>(this._panelA, "Ann2"),
                Event<PanelUserDeletedDomainEvent>(this._panelA, "Bob"),
                Event<PanelUserAddedDomainEvent>(this._panelA, "Dan"));

            // The panel now matches the stored users, so the update returns false and the save
            // publishes nothing.
            Assert.False(await this._repository.UpdateAsync(panel));
            await this.SaveAsync();
            this.AssertPublished();

            // Updating an unknown Id throws.
            await Assert.ThrowsAsync<ArgumentException>(() => this._repository.UpdateAsync(Panel(Guid.NewGuid())));
        }

        [Fact]
        public async Task FlagsPanelNotReferenced() {
            // The flag needs only the Id; the passed panel has no users.
            await this._repository.NotReferencedAsync(Panel(this._panelB));
            await this.SaveAsync();
            this.AssertPublished(Event<PanelNotReferencedDomainEvent>(this._panelB));

            // Flagging an unknown Id throws.
            await Assert.ThrowsAsync<ArgumentException>(() => this._repository.NotReferencedAsync(Panel(Guid.NewGuid())));
        }

        [Fact]
        public async Task DeletesPanel() {
            await this._repository.DeleteAsync(this._panelB);
            await this.SaveAsync();
            this.AssertPublished(Event<PanelDeletedDomainEvent>(this._panelB));

            // Deleting an Id that is already gone is expected not to throw.
            await this._repository.DeleteAsync(this._panelB);
        }

        [Fact]
        public async Task SaveClearsEventsOrFailsAndRollsBack() {
            await this._repository.NotReferencedAsync(Panel(this._panelA));
            // Success hands back the shared SuccessResult instance. The following save publishes
            // nothing, so events do not repeat after a successful save.
            Assert.Same(OperationResult.SuccessResult, await this._repository.UnitOfWork.SaveEntitiesAsync());
            this._published.Clear();
            await this.SaveAsync();
            this.AssertPublished();

            var broken = Panel(Guid.NewGuid(), "Dan");
            // The same user instance is listed twice, which the save is expected to reject with
            // ArgumentException.
            broken.Users.Add(broken.Users[0]);
            await this._repository.AddAsync(broken);

            // On failure the save reports InternalServerError and keeps the exception. The added
            // panel is gone and nothing is published.
            var result = await this._repository.UnitOfWork.SaveEntitiesAsync();
            Assert.Equal(HttpStatusCode.InternalServerError, result.StatusCode);
            Assert.IsType<ArgumentException>(result.Exception);
            Assert.Equal(new[] { this._panelA, this._panelB }, this._repository.GetAll().Select(p => p.Id));
            this.AssertPublished();

            // Without the queue in the container no Recorder can be made, so publishing throws.
            var failing = new ServiceCollection()
                .AddMediatR(cfg => cfg.RegisterServicesFromAssemblyContaining<IntrusionRepositoryTests>())
                .BuildServiceProvider().GetRequiredService<IMediator>();
            // A separate context seeded with A only; its save fails while publishing, and the new
            // panel is dropped.
            var repository = new IntrusionRepository(new IntrusionContext(failing, new Seeder(Panel(this._panelA))));
            await repository.AddAsync(Panel(Guid.NewGuid(), "Dan"));
            Assert.Equal(HttpStatusCode.InternalServerError, (await repository.UnitOfWork.SaveEntitiesAsync()).StatusCode);
            Assert.Equal(new[] { this._panelA }, repository.GetAll().Select(p => p.Id));
        }

        [Fact]
        public async Task RollsBackUnsavedChanges() {
            await this._repository.DeleteAsync(this._panelA);
            // Rollback with no argument undoes the unsaved delete.
            this._context.Rollback();
            Assert.Equal(new[] { this._panelA, this._panelB }, this._repository.GetAll().Select(p => p.Id));

            // Rolling back an unknown Id throws.
            Assert.Throws<ArgumentException>(() => this._context.Rollback(Guid.NewGuid()));
            await this._repository.UpdateAsync(Panel(this._panelB));
            // B was emptied by the update; rolling back by its Id restores Cid.
            this._context.Rollback(this._panelB);
            Assert.Equal(new[] { "Cid" }, this.Users(this._panelB));

            var panel = await this._repository.GetAsync(this._panelA);
            await this._repository.UpdateAsync(Panel(this._panelA));
            await this._repository.UpdateAsync(Panel(this._panelB));
            // Rolling back by panel reverts only that panel's Id. A gets Ann and Bob back, while B
            // stays empty.
            this._context.Rollback(panel);
            Assert.Equal(new[] { "Ann", "Bob" }, this.Users(this._panelA));
            Assert.Empty(this.Users(this._panelB));
        }

        private static IntrusionPanel Panel(Guid id, params string[] userNames) {
            var panel = new IntrusionPanel() { Id = id };
            foreach (var name in userNames) {
                panel.Users.Add(User(name));
            }

            return panel;
        }

        private static IntrusionUser User(string name) {
            return new IntrusionUser() { Id = Guid.NewGuid(), Name = name };
        }

        /// <summary>
        /// Produces the string AssertPublished compares against. For example,
        /// Event&lt;PanelAddedDomainEvent&gt;(id) gives "PanelAddedDomainEvent &lt;id&gt;", with no
        /// trailing space because TrimEnd removes it when userName is null.
        /// </summary>
        private static string Event<T>(Guid panelId, string userName = null) where T : DomainEvent {
            return $"{typeof(T).Name} {panelId} {userName}".TrimEnd();
        }

        private string[] Users(Guid panelId) {
            return this._repository.GetAll().Single(p => p.Id == panelId).Users.Select(u => u.Name).ToArray();
        }

        private async Task SaveAsync() {
            // Fails the test unless the save reports OK.
            Assert.Equal(HttpStatusCode.OK, (await this._repository.UnitOfWork.SaveEntitiesAsync()).StatusCode);
        }

        private void AssertPublished(params string[] expected) {
            // PanelUser is read by reflection because only user events have it. The result matches
            // the format Event<T> produces.
            var published = this._published
                .Select(e => $"{e.GetType().Name} {e.PanelId} {(e.GetType().GetProperty("PanelUser")?.GetValue(e) as IntrusionUser)?.Name}".TrimEnd())
                .OrderBy(x => x)
                .ToArray();
            // The queue is drained so that later assertions see only events from later saves.
            this._published.Clear();
            // Both sides are sorted, so the order of publication does not matter.
            Assert.Equal(expected.OrderBy(x => x), published);
        }
    }
}
