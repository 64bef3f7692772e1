namespace Ixdalin.Intrusion.Infrastructure.Tests {
    using System.Collections.Concurrent;
    using System.Threading;
    using System.Threading.Tasks;

    using Ixdalin.Intrusion.Domain.Events;

    using MediatR;

    /// <summary>
    /// Records every published domain event in the queue that the container hands in.
    /// </summary>
    public class Recorder<T> : INotificationHandler<T> where T : DomainEvent {
        private readonly ConcurrentQueue<DomainEvent> _published;

        public Recorder(ConcurrentQueue<DomainEvent> published) {
            this._published = published;
        }

        public Task Handle(T notification, CancellationToken cancellationToken) {
            this._published.Enqueue(notification);
            return Task.CompletedTask;
        }
    }
}
