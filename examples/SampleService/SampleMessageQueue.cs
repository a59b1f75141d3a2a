using System.Collections.Concurrent;
using System.Globalization;
using Autofac;
using CorrelationId;
using CorrelationId.Abstractions;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;
using Weltetor.Wildcat.Shared.Authentication.HttpContexts;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Events;
using Weltetor.Wildcat.Shared.Events.DirectEvents;
using Weltetor.Wildcat.Shared.Events.DirectEvents.Deferral;
using Weltetor.Wildcat.Shared.Events.DirectEvents.Deferral.Extensions;
using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.Lockmanager.Sdk.Memory;
using Weltetor.Wildcat.Shared.MessageQueue;
using Weltetor.Wildcat.Shared.MessageQueue.Clients;
using Weltetor.Wildcat.Shared.MessageQueue.Events.Cache;
using Weltetor.Wildcat.Shared.MessageQueue.Extensions;
using Weltetor.Wildcat.Shared.MessageQueue.Services;
using Weltetor.Wildcat.Shared.Metrics;
using Weltetor.Wildcat.Shared.Services;
using Weltetor.Wildcat.Shared.Services.Locking;
using Weltetor.Wildcat.Shared.Services.Threads;
using Weltetor.Wildcat.Shared.ValueObjects;
using Weltetor.Wildcat.Stubs.InMemoryMessageBroker;
using ILogger = Serilog.ILogger;

/// <summary>
/// The message queue as a host service joins it: its settings ("Kafka"), its topics, its handlers
/// and its direct-event dispatcher, on the in-memory broker (no Kafka broker can be had here).
/// </summary>
public static class SampleMessageQueue
{
    public const string EventsTopic = "events";
    public const string OrderedEventsTopic = "ordered_events";

    public static void AddSampleMessageQueue(this WebApplicationBuilder builder)
    {
        builder.Services.Configure<KafkaClientSettings>(builder.Configuration.GetSection("Kafka"));
        builder.Services.AddDirectEventDeferral(builder.Configuration);
        builder.Services.TryAddSingleton<ICorrelationContextAccessor, CorrelationContextAccessor>();
        builder.Host.ConfigureContainer<ContainerBuilder>(container => container.RegisterSampleMessageQueue());
    }

    public static ContainerBuilder RegisterSampleMessageQueue(this ContainerBuilder container)
    {
        container.RegisterMessageQueue<SampleMessageQueueTopicsService, SampleMessageQueueConsumerService>();
        // The in-memory broker behind the library's seam, in place of the Kafka clients' factory.
        container.RegisterType<MessageBroker>().SingleInstance();
        container.RegisterType<InMemoryMessageQueueFactory>().As<IMessageQueueFactory>().SingleInstance();
        container.RegisterType<MemoryLockManager>().As<ILockManager>().SingleInstance().PreserveExistingDefaults();
        container.RegisterType<MetricsManager>().As<IMetricsManager>().SingleInstance().PreserveExistingDefaults();
        container.RegisterType<SampleThreadLanguageService>().As<IThreadLanguageService>().InstancePerLifetimeScope();
        container.RegisterType<SampleReceivedMessages>().SingleInstance();

        container.RegisterDirectEventDeferral();
        container.RegisterType<SampleDirectEventDispatcher>().As<IDirectEventDispatcher>().InstancePerLifetimeScope();
        return container;
    }

    public static void UseSampleMessageQueue(this WebApplication app)
    {
        // Posts an InvalidateCacheEvent (ordered by key when ordered=true) and sends it.
        app.MapPost("/messagequeue/events", async (string key, bool? ordered, IMessageBox messageBox, CancellationToken cancellationToken) =>
        {
            var data = new[] { new InvalidateCacheEvent(1, [key]) };
            var envelope = ordered == true
                ? messageBox.PostOrderedMessage(OrderedEventsTopic, key, EventTypes.Updated, data)
                : messageBox.PostMessage(EventsTopic, EventTypes.Updated, data);
            var result = await messageBox.Send(cancellationToken);
            await result.WaitForCompletion(cancellationToken);
            return new { envelope.Id, envelope.Topic, sent = result.MessagesProcessed };
        });

        // What the consumer hosted service handed to the sample's handlers.
        app.MapGet("/messagequeue/received", (SampleReceivedMessages received) => received.All);

        // Topics with partitions, watermarks and the group's lag.
        app.MapGet("/messagequeue/topics", async (IMessageQueueFactory factory) =>
        {
            using var admin = factory.CreateNewAdmin();
            var topics = await admin.GetTopicInfoAsync([EventsTopic, OrderedEventsTopic]);
            return topics.Select(i => new { i.Name, partitions = i.Partitions.Count, lag = i.GetMaxUnconsumed().Unconsumed });
        });

        // Defers a direct event to the background dispatcher, or dispatches it inline when
        // deferral does not apply. Deferral captures the request's user context, so it needs an
        // IHttpContextService (the authentication part); without one the event goes inline.
        app.MapPost("/messagequeue/direct-events", async (string key, ILifetimeScope scope, IDirectEventDispatcher dispatcher, IMessageBox messageBox, CancellationToken cancellationToken) =>
        {
            var directEvent = new SampleKeyInvalidated(key);
            var deferred = scope.IsRegistered<IHttpContextService>()
                && await scope.Resolve<IDirectEventDeferralService>().TryDeferAsync([directEvent], cancellationToken);
            if (!deferred)
            {
                await dispatcher.DispatchAsync(directEvent, cancellationToken);
                await messageBox.Send(cancellationToken);
            }

            return new { deferred };
        });
    }
}

/// <summary>
/// The sample's topics: one consumer thread for the unordered topics and one for the ordered ones;
/// consuming starts once the critical migrations are done.
/// </summary>
public class SampleMessageQueueTopicsService : IMessageQueueTopicsService
{
    private readonly KafkaClientSettings _settings;
    private readonly ILifetimeScope _scope;
    private readonly ILogger _logger;
    private readonly TaskCompletionSource _migrated = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public SampleMessageQueueTopicsService(IOptions<KafkaClientSettings> options, ILifetimeScope scope, ILogger logger)
    {
        _settings = options.Value;
        _scope = scope;
        _logger = logger;
    }

    public Guid SharedMigrationLockId { get; } = Guid.Parse("5c0f4d0e-2f55-4a52-9d0a-6a1b8e7e4a11");

    public IEnumerable<string> GetTopics() => [EventsTopicName, OrderedTopicName, Topics.AuditLog];

    public IEnumerable<IReadOnlyCollection<string>> GetSubscriptionTopics(IReadOnlyCollection<ITopic> topics)
    {
        return GetTopics().GroupBy(_settings.IsOrderedTopic).Select(i => (IReadOnlyCollection<string>)i.ToList());
    }

    public IEnumerable<IReadOnlyCollection<AssignPartition>> GetAssignmentTopics(IReadOnlyCollection<ITopic> topics) => [];

    public Task Start(CancellationToken cancellationToken) => _migrated.Task.WaitAsync(cancellationToken);

    public Task ConsumeStartMiddleware(IMessageQueueConsumerContext messageQueueConsumerContext) => Task.CompletedTask;

    public async Task ConsumeMiddleware(IEnvelope envelope, IMessageQueueConsumerContext messageQueueConsumerContext, IConsumer consumer,
        ConsumerDelegate consumerDelegate, CancellationToken cancellationToken)
    {
        await using var scope = _scope.BeginLifetimeScope();
        await consumerDelegate(envelope, messageQueueConsumerContext, consumer, scope.Resolve<IXCorrelationIdProvider>(),
            scope.Resolve<IMessageQueueConsumerService>(), scope.Resolve<IThreadLanguageService>(), _logger, cancellationToken);
    }

    public Task CriticalMigrationsFinishedAsync(CancellationToken cancellationToken)
    {
        _migrated.TrySetResult();
        return Task.CompletedTask;
    }

    public Task MigrationsFinishedAsync(Exception? ex, CancellationToken cancellationToken)
    {
        if (ex != null)
            _logger.Warning(ex, "Message queue migrations ended with an error");
        _migrated.TrySetResult();
        return Task.CompletedTask;
    }

    public Task MigrationDone(Weltetor.Wildcat.Shared.MessageQueue.MessageQueueMigrations.IQueueMigration migration, Exception? ex, CancellationToken cancellationToken)
    {
        _logger.Information("Message queue migration {MigrationName} done", migration.Name);
        return Task.CompletedTask;
    }

    public Task<IMessageQueueSettings> StartMigrationAsync(CancellationToken cancellationToken) => Task.FromResult<IMessageQueueSettings>(_settings);

    private static string EventsTopicName => SampleMessageQueue.EventsTopic;

    private static string OrderedTopicName => SampleMessageQueue.OrderedEventsTopic;
}

/// <summary>
/// The sample's handler: takes InvalidateCacheEvent 1.0 and records it; another version is a
/// VersionException.
/// </summary>
public class SampleMessageQueueConsumerService : IMessageQueueConsumerService
{
    private static readonly Version _expectedVersion = new(1, 0);
    private readonly SampleReceivedMessages _received;

    public SampleMessageQueueConsumerService(SampleReceivedMessages received)
    {
        _received = received;
    }

    public Task<bool> Handle(IEnvelope envelope, CancellationToken cancellationToken)
    {
        if (envelope.TypeName != nameof(InvalidateCacheEvent))
            return Task.FromResult(false);

        if (envelope.Version != _expectedVersion)
            throw new VersionException(_expectedVersion, envelope.Version, $"{envelope.TypeName} {envelope.Version} is not {_expectedVersion}");

        // A key starting with "fail-once" fails its first handling: the message goes to the failbox and is retried.
        if (envelope.GetData<InvalidateCacheEvent>().SelectMany(i => i.Keys ?? []).Any(i => i.StartsWith("fail-once") && _received.FailOnce(i)))
            throw new InvalidOperationException("The sample's handler fails once for this key");

        foreach (var item in envelope.GetData<InvalidateCacheEvent>())
            _received.Add(new SampleReceivedMessage(envelope.Topic, envelope.Partition, envelope.TypeName, item.Keys ?? []));

        return Task.FromResult(true);
    }

    public IMessageConsumeJobContext BuildMessageConsumeJobContext(IEnvelope envelope) => new SampleMessageConsumeJobContext(envelope.GetPayload(), envelope.XCorrelationId);
}

/// <summary>
/// A consumed message as a background job: its payload, rebuilt into an envelope when the job runs.
/// </summary>
public class SampleMessageConsumeJobContext : IMessageConsumeJobContext
{
    public SampleMessageConsumeJobContext(MessagePayload payload, Guid? correlationId)
    {
        Payload = payload;
        CorrelationId = correlationId;
    }

    public MessagePayload Payload { get; }

    public string WorkerJobId { get; set; }

    public Guid? CorrelationId { get; private set; }

    public IEnvelope GetEnvelope(string topicPrefix) => new Envelope(topicPrefix, Payload);

    public string GetQueueName() => "default";

    public Weltetor.Wildcat.Shared.BackgroundWorkers.IBackgroundJobInfo SetCorrelationId(Guid correlationId)
    {
        CorrelationId = correlationId;
        return this;
    }

    // The message's own id: the job filter locks on it (IBackgroundJobInfo disallows concurrent runs by default).
    public Guid? GetJobId() => Guid.TryParse(Payload.Key, out var id) ? id : null;

    public string GetSemaphoreId() => null!;

    public string GetMutexId() => null!;

    public string GetSlidingWindowId() => null!;
}

/// <summary>
/// Sets the current thread's culture and UI culture.
/// </summary>
public class SampleThreadLanguageService : IThreadLanguageService
{
    public bool SetThreadLanguage(LanguageCode languageCode) => SetThreadLanguage(new CultureInfo(languageCode.Code));

    public bool SetThreadLanguage(CultureInfo culture)
    {
        if (Equals(CultureInfo.CurrentCulture, culture) && Equals(CultureInfo.CurrentUICulture, culture))
            return false;

        CultureInfo.CurrentCulture = culture;
        CultureInfo.CurrentUICulture = culture;
        return true;
    }
}

/// <summary>
/// The sample's direct event: a cache key to invalidate.
/// </summary>
public record SampleKeyInvalidated(string Key) : IDirectEvent;

/// <summary>
/// The sample's dispatcher: turns a <see cref="SampleKeyInvalidated"/> into an InvalidateCacheEvent
/// on the scope's message box (the caller sends it), and logs each worker status of an API job.
/// </summary>
public class SampleDirectEventDispatcher : IDirectEventDispatcher
{
    private readonly IMessageBox _messageBox;
    private readonly ILogger _logger;

    public SampleDirectEventDispatcher(IMessageBox messageBox, ILogger logger)
    {
        _messageBox = messageBox;
        _logger = logger;
    }

    public Task DispatchAsync(IDirectEvent directEvent, CancellationToken cancellationToken)
    {
        if (directEvent is SampleKeyInvalidated keyInvalidated)
            _messageBox.PostMessage(SampleMessageQueue.EventsTopic, EventTypes.Updated, [new InvalidateCacheEvent(1, [keyInvalidated.Key])]);

        if (directEvent is BackgroundWorkerStatusDirectEvent workerStatus)
            _logger.Information("Worker status {BackgroundWorkerStatus} of job {BackgroundJobId} for client {ClientId}",
                workerStatus.Status, workerStatus.WorkerId, workerStatus.ClientId);

        return Task.CompletedTask;
    }
}

public record SampleReceivedMessage(string Topic, int Partition, string Type, IReadOnlyList<string> Keys);

public class SampleReceivedMessages
{
    private readonly ConcurrentQueue<SampleReceivedMessage> _messages = new();
    private readonly ConcurrentDictionary<string, bool> _failed = new();

    public IReadOnlyCollection<SampleReceivedMessage> All => _messages.ToArray();

    public void Add(SampleReceivedMessage message) => _messages.Enqueue(message);

    public bool FailOnce(string key) => _failed.TryAdd(key, true);
}
