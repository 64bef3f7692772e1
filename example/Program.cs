/*
 * Builds a MediatR container over the example assembly and seeds a context with the example
 * Seeder. It then drives one repository through an add, a read-and-change update, a not-referenced
 * flag and a delete, followed by a single save. Finally it shows that adding a panel under an Id
 * that is already stored throws. The tests expect events to be published only on the save, so the
 * Printer output appears then.
 */
namespace Ixdalin.Intrusion.Infrastructure.Example {
    using System;
    using System.Threading.Tasks;

    using Ixdalin.Intrusion.Domain.AggregatesModel.IntrusionPanelsAggregate;
    using Ixdalin.Intrusion.Infrastructure.CardholderSync;
    using Ixdalin.Intrusion.Infrastructure.CardholderSync.Repositories;

    using MediatR;

    using Microsoft.Extensions.DependencyInjection;

    /// <summary>
    /// Wires the library as its caller does and runs each of its jobs once.
    /// </summary>
    public static class Program {
        public static async Task Main() {
            var services = new ServiceCollection();
            services.AddMediatR(cfg => cfg.RegisterServicesFromAssemblyContaining<Seeder>());
            // The mediator resolved here is the one the context uses to publish events.
            var mediator = services.BuildServiceProvider().GetRequiredService<IMediator>();

            // The using declaration disposes the context when Main ends.
            using var context = new IntrusionContext(mediator, new Seeder());
            var repository = new IntrusionRepository(context);

            var added = new IntrusionPanel() { Id = Guid.NewGuid() };
            added.Users.Add(new IntrusionUser() { Id = Guid.NewGuid(), Name = "Dave" });
            await repository.AddAsync(added);

            // The office panel is seeded with Alice then Bob, so index 0 is Alice and RemoveAt(1)
            // drops Bob.
            var office = await repository.GetAsync(Seeder.OfficeId);
            office.Users[0].Name = "Alice Smith";
            office.Users.RemoveAt(1);
            office.Users.Add(new IntrusionUser() { Id = Guid.NewGuid(), Name = "Erin" });
            // One change of each kind: a rename, a removal and an addition. The tests expect this
            // to yield one updated, one deleted and one added user event.
            await repository.UpdateAsync(office);

            await repository.NotReferencedAsync(office);
            await repository.DeleteAsync(Seeder.WarehouseId);

            // The tests expect OK when the save succeeds and InternalServerError when it fails.
            var result = await repository.UnitOfWork.SaveEntitiesAsync();
            Console.WriteLine($"Saved: {result.StatusCode}");

            try {
                // OfficeId is already stored, so the tests expect AddAsync to throw
                // ArgumentException here.
                await repository.AddAsync(new IntrusionPanel() { Id = Seeder.OfficeId });
            } catch (ArgumentException ex) {
                Console.WriteLine($"Not added: {ex.Message}");
            }
        }
    }
}
