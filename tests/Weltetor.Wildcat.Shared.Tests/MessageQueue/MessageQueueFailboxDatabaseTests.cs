/*
 * Runs a message-queue host whose consumer fails once for key f1 and whose failbox is backed by an
 * in-memory store. The test checks the full retry path: the failure is saved, an interrupt starts
 * the retry, the handler succeeds on its second try, and the entry is removed. FailboxStore serves
 * as both repository and unit of work, so Add and Remove are only staged until SaveChangesAsync
 * applies them. Reads see only applied changes, and one lock over the staged list guards staging,
 * applying and reading alike.
 */
using Xunit;
using Autofac;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Weltetor.Wildcat.Shared.Events.DirectEvents;
using Weltetor.Wildcat.Shared.Events.DomainEvents;
using Weltetor.Wildcat.Shared.Events.IntegrationEvents;
using Weltetor.Wildcat.Shared.MessageQueue.Failboxes;
using Weltetor.Wildcat.Shared.MessageQueue.Failboxes.Database;
using Weltetor.Wildcat.Shared.MessageQueue.Services;
using Weltetor.Wildcat.Shared.Models;

namespace Weltetor.Wildcat.Shared.Tests.MessageQueue;

/// <summary>
/// The stored failbox as a service joins it: FailboxDatabaseWorkerService with its repository and
/// FailboxHostedService retrying the stored envelopes.
/// </summary>
[Collection("In-process locks")]
public class MessageQueueFailboxDatabaseTests
{
    [Fact]
    public async Task Stored_failbox_is_retried_by_the_hosted_service_and_removed()
    {
        var store = new FailboxStore();
        await using var host = await MessageQueueHost.StartAsync(c =>
        {
            c.RegisterType<TestFailures>().SingleInstance();
            c.RegisterType<RecordingConsumerService>().As<IMessageQueueConsumerService>().InstancePerLifetimeScope();
            // The same instance serves as repository and unit of work, so changes staged through
            // one are applied by SaveChangesAsync on the other.
            c.RegisterInstance(store).As<IFailboxRepository>().As<IUnitOfWork>();
            c.RegisterType<FailboxDatabaseWorkerService>().As<IFailboxService>().InstancePerLifetimeScope();
            c.RegisterType<FailboxHostedService>().As<IHostedService>().SingleInstance();
        });
        var failures = host.Services.GetRequiredService<TestFailures>();
        var received = host.Services.GetRequiredService<SampleReceivedMessages>();
        // The consumer removes the key from FailOnce when it throws, so only the first delivery of
        // f1 fails.
        failures.FailOnce["f1"] = true;

        await host.PostAsync(SampleMessageQueue.EventsTopic, "f1");
        // One saved entry means the failure reached the store through an applied save, and the
        // handler has recorded nothing yet.
        await MessageQueueHost.WaitUntil(() => store.Saved.Count == 1);
        Assert.Empty(received.All);

        // Triggers the failbox retry through IFailboxInteruptObject. The test then waits until the
        // message is handled and the store is empty.
        host.Services.GetRequiredService<IFailboxInteruptObject>().Interrupt();
        await MessageQueueHost.WaitUntil(() => received.All.Count == 1 && store.Saved.Count == 0);
        Assert.Equal("f1", received.All.Single().Keys[0]);
    }

    /// <summary>
    /// The calling service's failbox table: staged changes apply on SaveChangesAsync.
    /// </summary>
    private sealed class FailboxStore : IFailboxRepository, IUnitOfWork
    {
        /// <summary>
        /// Changes waiting for SaveChangesAsync; the list also serves as the lock for every read
        /// and for applying changes.
        /// </summary>
        private readonly List<Action> _staged = [];

        public List<Failbox> Saved { get; } = [];

        public Guid Id { get; } = Guid.NewGuid();

        /// <summary>
        /// Add and Remove only stage their change; Saved is altered on the next SaveChangesAsync.
        /// </summary>
        public IRepository<Failbox> Add(Failbox entity) => Stage(() => Saved.Add(entity));

        public IRepository<Failbox> Remove(Failbox entity) => Stage(() => Saved.RemoveAll(i => i.Id == entity.Id));

        public IRepository<Failbox> Update(Failbox entity) => this;

        public IRepository<Failbox> AddRange(IEnumerable<Failbox> entities) => throw new NotSupportedException();

        public IRepository<Failbox> RemoveRange(IEnumerable<Failbox> entities) => throw new NotSupportedException();

        public Task<Failbox?> GetByIdAsync(Guid id, CancellationToken cancellationToken, bool useLocal = false) => Locked(() => Saved.FirstOrDefault(i => i.Id == id));

        /// <summary>
        /// Entries with no NextRetryTime count as due now.
        /// </summary>
        public Task<IReadOnlyCollection<Failbox>> GetNextRetryFailuresAsync(int take, CancellationToken cancellationToken) =>
            Locked(() => (IReadOnlyCollection<Failbox>)Saved.Where(i => i.NextRetryTime == null || i.NextRetryTime <= DateTime.UtcNow).Take(take).ToList());

        /// <summary>
        /// Due entries give zero or negative spans, so Min picks the earliest; an empty store
        /// yields one hour. For example, entries due in 5 and 2 minutes give 2 minutes.
        /// </summary>
        public Task<TimeSpan> GetTimeUntilNextAsync(CancellationToken cancellationToken) =>
            Locked(() => Saved.Select(i => (i.NextRetryTime ?? DateTime.UtcNow) - DateTime.UtcNow).DefaultIfEmpty(TimeSpan.FromHours(1)).Min());

        public Task<long> GetLongCountAsync(CancellationToken cancellationToken) => Locked(() => (long)Saved.Count);

        public Task<IReadOnlyCollection<Failbox>> GetAllAsync(CancellationToken cancellationToken) => Locked(() => (IReadOnlyCollection<Failbox>)Saved.ToList());

        /// <summary>
        /// Applies staged changes in the order they were made and returns how many there were, so
        /// two staged adds return 2.
        /// </summary>
        public Task<int> SaveChangesAsync(CancellationToken cancellationToken) => Locked(() =>
        {
            _staged.ForEach(i => i());
            var count = _staged.Count;
            _staged.Clear();
            return count;
        });

        /// <summary>
        /// The store raises no events: every event list is empty, and adding an event throws.
        /// </summary>
        public IEnumerable<IDomainEvent> DomainEvents => [];
        public IEnumerable<IDirectEvent> DirectEvents => [];
        public IEnumerable<IIntegrationEvent> IntegrationEvents => [];
        public T? GetDomainEvent<T>() where T : IDomainEvent => default;
        public List<T> GetDomainEvents<T>() where T : IDomainEvent => [];
        public T? GetDirectEvent<T>() where T : IDirectEvent => default;
        public List<T> GetDirectEvents<T>() where T : IDirectEvent => [];
        public T? GetIntegrationEvent<T>() where T : IIntegrationEvent => default;
        public List<T> GetIntegrationEvents<T>() where T : IIntegrationEvent => [];
        public void AddDomainEvent(IDomainEvent eventItem) => throw new NotSupportedException();
        public void AddDirectEvent(IDirectEvent eventItem) => throw new NotSupportedException();
        public void AddIntegrationEvent(IIntegrationEvent eventItem) => throw new NotSupportedException();

        private FailboxStore Stage(Action change)
        {
            lock (_staged) _staged.Add(change);
            return this;
        }

        private Task<T> Locked<T>(Func<T> read)
        {
            // read runs synchronously under the lock before Task.FromResult wraps it, so a read
            // never sees a half-applied save.
            lock (_staged) return Task.FromResult(read());
        }
    }
}
