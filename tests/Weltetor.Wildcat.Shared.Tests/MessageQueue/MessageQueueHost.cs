/*
 * Builds and starts a generic Autofac host wired as the sample service joins the message queue. It
 * runs on an in-memory MessageBroker, a new one per host unless the caller passes one in.
 * StartAsync sets the Kafka client settings with the t_ prefix and topic defaults, applies the
 * caller's registrations last, and returns only once the settings report ready. PostAsync sends
 * one cache-invalidation event through the real MessageBox and waits for it to complete, and
 * WaitUntil polls conditions for the tests. The file also holds a consumer that injects failures,
 * a background queue that only records jobs, and the collection that makes in-process lock users
 * run one at a time.
 */
using Xunit;
using System.Linq.Expressions;
using Autofac;
using Autofac.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Serilog;
using Weltetor.Wildcat.Shared.BackgroundWorkers;
using Weltetor.Wildcat.Shared.MessageQueue;
using Weltetor.Wildcat.Shared.MessageQueue.Services;
using Weltetor.Wildcat.Shared.Services;
using Weltetor.Wildcat.Stubs.InMemoryMessageBroker;

namespace Weltetor.Wildcat.Shared.Tests.MessageQueue;

/// <summary>
/// A host joined as the sample service joins the message queue (RegisterSampleMessageQueue), on its
/// own in-memory broker, with the test's extra registrations.
/// </summary>
internal sealed class MessageQueueHost : IAsyncDisposable
{
    /// <summary>
    /// Topics are kept on the broker under this prefix, so raw broker reads and Committed add it:
    /// events is read as t_events.
    /// </summary>
    public const string Prefix = "t_";

    private MessageQueueHost(IHost host, MessageBroker broker)
    {
        Host = host;
        Broker = broker;
    }

    public IHost Host { get; }

    public MessageBroker Broker { get; }

    public IServiceProvider Services => Host.Services;

    public KafkaClientSettings Settings => Services.GetRequiredService<IOptions<KafkaClientSettings>>().Value;

    /// <summary>
    /// A broker passed in is used instead of a new one; version becomes the Version in both the
    /// default and the ordered-topic settings.
    /// </summary>
    public static async Task<MessageQueueHost> StartAsync(Action<ContainerBuilder>? register = null, MessageBroker? broker = null, string version = "1.0", Action<IServiceCollection>? services = null)
    {
        broker ??= new MessageBroker();
        var host = new HostBuilder()
            .UseServiceProviderFactory(new AutofacServiceProviderFactory())
            .ConfigureServices(s =>
            {
                s.Configure<KafkaClientSettings>(k =>
                {
                    k.BootstrapServers = ["127.0.0.1:9092"];
                    k.GroupId = "tests";
                    k.TopicPrefix = Prefix;
                    k.ProducerId = Guid.NewGuid();
                    // Defaults for topics not listed below: three partitions and one hour of
                    // retention in milliseconds. The migrations test reads this back as
                    // retention.ms 3600000.
                    k.DefaultSettings = new TopicSettings { Partitions = 3, RetensionMilliseconds = 3600000, Version = version };
                    // Only the ordered topic overrides the defaults, with two partitions and order
                    // preserved.
                    k.TopicSettings = new Dictionary<string, TopicSettings>
                    {
                        [SampleMessageQueue.OrderedEventsTopic] = new() { Partitions = 2, Version = version, PreserveOrder = true }
                    };
                });
                // The caller's service registrations run after the settings are configured.
                services?.Invoke(s);
            })
            .ConfigureContainer<ContainerBuilder>(c =>
            {
                c.RegisterInstance(new LoggerConfiguration().CreateLogger()).As<ILogger>();
                c.RegisterType<EnvironmentService>().As<IEnvironmentService>().SingleInstance();
                c.RegisterType<XCorrelationIdProvider>().As<IXCorrelationIdProvider>().InstancePerLifetimeScope();
                c.RegisterSampleMessageQueue();
                c.RegisterInstance(broker);
                // The caller's registrations come last, and Autofac's default is that the last
                // registration wins, so they replace the sample's, such as the consumer service.
                register?.Invoke(c);
            })
            .Build();
        await host.StartAsync();
        var result = new MessageQueueHost(host, broker);
        // StartAsync returns only once the settings report ready and SampleReceivedMessages can be
        // resolved, so tests can post right away.
        await WaitUntil(() => result.Settings.GetIsReady() && result.Services.GetRequiredService<SampleReceivedMessages>() != null);
        return result;
    }

    /// <summary>
    /// Polls every 50 ms and throws TimeoutException after the given seconds (20 by default), so an
    /// unmet condition ends the test instead of hanging it.
    /// </summary>
    public static async Task WaitUntil(Func<bool> condition, int seconds = 20)
    {
        var until = DateTime.UtcNow.AddSeconds(seconds);
        while (!condition())
        {
            if (DateTime.UtcNow > until)
                throw new TimeoutException("Condition not met in time.");
            await Task.Delay(50);
        }
    }

    /// <summary>
    /// Posts through the real MessageBox of a fresh scope and sends.
    /// </summary>
    public async Task<IEnvelope> PostAsync(string topic, string key, string? orderingKey = null)
    {
        // A new lifetime scope gives a fresh MessageBox, and disposing the scope afterwards
        // releases its scoped services.
        await using var scope = Services.GetRequiredService<ILifetimeScope>().BeginLifetimeScope();
        var messageBox = scope.Resolve<IMessageBox>();
        var data = new[] { new Weltetor.Wildcat.Shared.MessageQueue.Events.Cache.InvalidateCacheEvent(1, [key]) };
        // An ordering key selects PostOrderedMessage; without one the message is posted normally.
        var envelope = orderingKey == null
            ? messageBox.PostMessage(topic, EventTypes.Updated, data)
            : messageBox.PostOrderedMessage(topic, orderingKey, EventTypes.Updated, data);
        var result = await messageBox.Send(CancellationToken.None);
        // The call returns only after the send completes without an exception, so callers can wait
        // for consumption straight away.
        await result.WaitForCompletion(CancellationToken.None);
        Assert.Null(result.Exception);
        return envelope;
    }

    /// <summary>
    /// Reads the committed offset of group tests for the prefixed topic; a partition with no commit
    /// reads as 0.
    /// </summary>
    public long Committed(string topic, int partition) => Broker.GetCommitted("tests", Prefix + topic, partition) ?? 0;

    public async ValueTask DisposeAsync()
    {
        // Hosted services are stopped before the container they live in is disposed.
        await Host.StopAsync();
        Host.Dispose();
    }
}

/// <summary>
/// Handles as the sample does, but fails once per key listed in FailOnce, always with a
/// VersionException for key "old", and records the order of handled keys.
/// </summary>
internal sealed class RecordingConsumerService(SampleReceivedMessages received, TestFailures failures) : IMessageQueueConsumerService
{
    /// <summary>
    /// Handling that gets past the checks is passed to the sample consumer, which records keys in
    /// SampleReceivedMessages.
    /// </summary>
    private readonly SampleMessageQueueConsumerService _inner = new(received);

    public async Task<bool> Handle(IEnvelope envelope, CancellationToken cancellationToken)
    {
        // Each message carries one InvalidateCacheEvent, and its first key decides how the handler
        // behaves.
        var key = envelope.GetData<Weltetor.Wildcat.Shared.MessageQueue.Events.Cache.InvalidateCacheEvent>().Single().Keys![0];
        if (key == "old")
            throw new Weltetor.Wildcat.Shared.Exceptions.VersionException(new Version(2, 0), envelope.Version, "old version");
        if (key == "slow")
            await Task.Delay(300, cancellationToken);
        // TryRemove takes the key out, so a listed key fails only on its first delivery and passes
        // on a retry.
        if (failures.FailOnce.TryRemove(key, out _))
            throw new InvalidOperationException("handler failed for " + key);
        return await _inner.Handle(envelope, cancellationToken);
    }

    public IMessageConsumeJobContext BuildMessageConsumeJobContext(IEnvelope envelope) => _inner.BuildMessageConsumeJobContext(envelope);
}

internal sealed class TestFailures
{
    /// <summary>
    /// Keys that should fail once; a concurrent dictionary because tests write it while consumers
    /// read it.
    /// </summary>
    public System.Collections.Concurrent.ConcurrentDictionary<string, bool> FailOnce { get; } = new();
}

/// <summary>
/// Collects queued jobs; Send hands them out as sent (runs nothing by itself).
/// </summary>
internal sealed class RecordingBackgroundWorkerQueue : IBackgroundWorkerQueue
{
    /// <summary>
    /// Jobs queued since the last Send.
    /// </summary>
    private readonly List<Expression<Func<Task>>> _pending = [];

    public List<Expression<Func<Task>>> Sent { get; } = [];

    public Task Queue(Expression<Action> methodCall, CancellationToken cancellationToken) => throw new NotSupportedException();

    /// <summary>
    /// Only the Func&lt;Task&gt; overload records jobs; the other overloads throw
    /// NotSupportedException.
    /// </summary>
    public Task Queue(Expression<Func<Task>> methodCall, CancellationToken cancellationToken)
    {
        lock (_pending) _pending.Add(methodCall);
        return Task.CompletedTask;
    }

    public Task Queue<T>(Expression<Action<T>> methodCall, CancellationToken cancellationToken) => throw new NotSupportedException();

    public Task Queue<T>(Expression<Func<T, Task>> methodCall, CancellationToken cancellationToken) => throw new NotSupportedException();

    /// <summary>
    /// Moves the pending jobs to Sent and returns one new id per job without running any of them.
    /// Two queued jobs give two ids and add two entries to Sent.
    /// </summary>
    public Task<List<string>> Send(CancellationToken cancellationToken)
    {
        lock (_pending)
        {
            lock (Sent) Sent.AddRange(_pending);
            var ids = _pending.Select(_ => Guid.NewGuid().ToString()).ToList();
            _pending.Clear();
            return Task.FromResult(ids);
        }
    }
}

/// <summary>
/// The in-memory lock table is shared by the whole process, so the hosts whose hosted services take its locks
/// (migrations, failbox) and the in-memory lock tests run one at a time.
/// </summary>
[CollectionDefinition("In-process locks")]
public class InProcessLocksCollection
{
}
