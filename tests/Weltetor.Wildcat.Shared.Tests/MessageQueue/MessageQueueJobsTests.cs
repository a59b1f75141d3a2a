/*
 * Checks each job of the message queue in its own test, each on a fresh MessageQueueHost and
 * in-memory broker. A posted message must reach the consumer with its headers and be committed,
 * and migrations must create topics with their settings and mark the client ready. A failed
 * handler must land in the background queue and succeed when that job is run by hand. The topic
 * admin must compute lag and cache topic lists, and a deferred direct event must end up as a
 * consumed message. RegisterFailbox wires the failing consumer and the recording queue for the
 * failure test.
 */
using Xunit;
using System.Linq.Expressions;
using Autofac;
using CorrelationId;
using CorrelationId.Abstractions;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Serilog;
using Weltetor.Wildcat.Shared.Authentication.HttpContexts;
using Weltetor.Wildcat.Shared.BackgroundWorkers;
using Weltetor.Wildcat.Shared.Events.DirectEvents.Deferral;
using Weltetor.Wildcat.Shared.Events.DirectEvents.Deferral.Extensions;
using Weltetor.Wildcat.Shared.MessageQueue;
using Weltetor.Wildcat.Shared.MessageQueue.Clients;
using Weltetor.Wildcat.Shared.MessageQueue.Services;
using Weltetor.Wildcat.Shared.Models.HttpContexts;
using HttpContext = Weltetor.Wildcat.Shared.Models.HttpContexts.HttpContext;

namespace Weltetor.Wildcat.Shared.Tests.MessageQueue;

/// <summary>
/// One test per job of the message queue, on the in-memory broker through the real MessageBox,
/// Envelope, hosted services and registrations.
/// </summary>
[Collection("In-process locks")]
public class MessageQueueJobsTests
{
    [Fact]
    public async Task Posted_message_is_sent_with_its_headers_consumed_and_committed()
    {
        await using var host = await MessageQueueHost.StartAsync();
        var received = host.Services.GetRequiredService<SampleReceivedMessages>();

        var envelope = await host.PostAsync(SampleMessageQueue.EventsTopic, "k1");
        await MessageQueueHost.WaitUntil(() => received.All.Any(i => i.Keys.Contains("k1")));

        // Only one message was posted to this host's own broker, so Single holds.
        var message = received.All.Single();
        Assert.Equal(SampleMessageQueue.EventsTopic, message.Topic);
        // The envelope carries the prefixed topic name, while the consumer reports the unprefixed
        // one.
        Assert.Equal("t_events", envelope.GetPayload().Metadata.Topic);
        // Offset 0 in the partition the consumer saw is the first and only record written there.
        var record = host.Broker.Read("t_events", message.Partition, 0)!;
        foreach (var header in new[] { "Tries", "Type", "Version", "Culture", "EventName", "XCorrelationId", "OriginalTime", "ProducerId" })
            Assert.True(record.Headers.ContainsKey(header), header);
        Assert.Equal("InvalidateCacheEvent", record.Headers["Type"]);
        Assert.Equal("1.0", record.Headers["Version"]);
        // A committed offset of 1 is the next offset to read after the record at 0, so the message
        // was fully consumed.
        await MessageQueueHost.WaitUntil(() => host.Committed(SampleMessageQueue.EventsTopic, message.Partition) == 1);
    }

    [Fact]
    public async Task Migrations_create_the_topics_with_their_settings_and_set_ready()
    {
        await using var host = await MessageQueueHost.StartAsync();

        using var admin = host.Services.GetRequiredService<IMessageQueueFactory>().CreateNewAdmin();
        var topics = admin.GetTopics(false).ToDictionary(i => i.Name, i => i.Partitions.Count);
        // The 3 comes from the default settings and the 2 from the ordered topic's override in
        // MessageQueueHost.
        Assert.Equal(3, topics[SampleMessageQueue.EventsTopic]);
        Assert.Equal(2, topics[SampleMessageQueue.OrderedEventsTopic]);
        Assert.Contains("meta_migrations", topics.Keys);
        Assert.Contains("data_migration", topics.Keys);
        // No byte limit was set: the topic keeps unlimited retention (not 0).
        var config = await admin.GetTopicConfig(SampleMessageQueue.EventsTopic);
        Assert.Equal("-1", config["retention.bytes"]);
        Assert.Equal("3600000", config["retention.ms"]);
        Assert.True(host.Settings.GetIsReady());
    }

    [Fact]
    public async Task Failed_handler_hands_the_envelope_to_the_background_queue_which_retries_it()
    {
        // RegisterFailbox swaps in the failing consumer and the recording background queue.
        await using var host = await MessageQueueHost.StartAsync(RegisterFailbox);
        var failures = host.Services.GetRequiredService<TestFailures>();
        var queue = host.Services.GetRequiredService<RecordingBackgroundWorkerQueue>();
        var received = host.Services.GetRequiredService<SampleReceivedMessages>();
        failures.FailOnce["f1"] = true;

        await host.PostAsync(SampleMessageQueue.EventsTopic, "f1");
        // The failed envelope turns into exactly one queued job, and the handler has recorded
        // nothing.
        await MessageQueueHost.WaitUntil(() => queue.Sent.Count == 1);
        Assert.Empty(received.All);

        // The queued job runs as a background worker runs it: its method on an instance from a new
        // scope, with the arguments the expression captured.
        var call = (MethodCallExpression)queue.Sent[0].Body;
        // Each argument expression is wrapped in a lambda, compiled and invoked to recover the
        // value it captured.
        var arguments = call.Arguments.Select(i => Expression.Lambda(i).Compile().DynamicInvoke()).ToArray();
        await using (var scope = host.Services.GetRequiredService<ILifetimeScope>().BeginLifetimeScope())
            await (Task)call.Method.Invoke(scope.Resolve(call.Method.DeclaringType!), arguments)!;
        // The one-off failure was used up on the first delivery, so the replayed job succeeds and
        // records f1.
        Assert.Equal("f1", received.All.Single().Keys[0]);
    }

    [Fact]
    public async Task Topic_admin_reports_lag_from_watermarks_and_committed_offsets()
    {
        await using var host = await MessageQueueHost.StartAsync();
        var factory = host.Services.GetRequiredService<IMessageQueueFactory>();
        using var admin = factory.CreateNewAdmin();
        await admin.CreateTopic(new MessageQueueTopicSettings { Name = "lag", Partitions = 1 });
        // Three messages into the single partition take offsets 0 to 2, leaving a high watermark
        // of 3.
        for (var i = 0; i < 3; i++)
            await host.PostAsync("lag", "l" + i);

        using (var consumer = factory.CreateNewConsumer())
        {
            consumer.SetSubscription(["lag"]);
            // Consumes and commits one message, so the committed offset becomes 1.
            consumer.Commit(consumer.Consume(CancellationToken.None));
        }

        var topic = (await admin.GetTopicInfoAsync(["lag"])).Single();
        // Unconsumed is the end minus the committed offset: 3 - 1 = 2.
        Assert.Equal(2, topic.GetMaxUnconsumed().Unconsumed);
        // Start is the low watermark 0 and End is the high watermark 3.
        Assert.Equal((0, 3), (topic.Partitions.Single().Start, topic.Partitions.Single().End));

        // Partitions rise to 4 before the cached admin exists, so its first fetch must see the new
        // count.
        await admin.SetPartitions("lag", 4);
        using var cached = new CachedTopicsAdmin(factory.CreateNewAdmin(), ["lag"]);
        Assert.Equal(4, cached.GetTopics(false).Single(i => i.Name == "lag").Partitions.Count);
        // A second call is answered from the cache, so FetchCount stays at 1.
        cached.GetTopics(false);
        Assert.Equal(1, cached.FetchCount);
    }

    [Fact]
    public async Task Deferred_direct_event_is_dispatched_in_the_background_and_its_message_sent()
    {
        // A fixed HttpContext is supplied through SeededHttpContextService, since the deferral
        // runs outside a real request.
        var httpContext = new HttpContext("POST", "/events", QueryString.Empty, false, HttpContextTypes.None,
            new Dictionary<string, string>(), null, null, null, null);
        await using var host = await MessageQueueHost.StartAsync(
            c => c.RegisterInstance(new SeededHttpContextService(httpContext)).As<IHttpContextService>(),
            services: s =>
            {
                // Deferral is switched on by configuration, and a correlation context accessor is
                // registered as a singleton alongside it.
                s.AddDirectEventDeferral(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?> { ["DirectEventDeferral:Enabled"] = "true" }).Build());
                s.AddSingleton<ICorrelationContextAccessor, CorrelationContextAccessor>();
            });
        var received = host.Services.GetRequiredService<SampleReceivedMessages>();

        bool deferred;
        await using (var scope = host.Services.GetRequiredService<ILifetimeScope>().BeginLifetimeScope())
            deferred = await scope.Resolve<IDirectEventDeferralService>().TryDeferAsync([new SampleKeyInvalidated("d1")], CancellationToken.None);

        Assert.True(deferred);
        await MessageQueueHost.WaitUntil(() => received.All.Any(i => i.Keys.Contains("d1")));
    }

    /// <summary>
    /// Registers what the failure test needs. TestFailures and the queue are single instances, so
    /// the test resolves the same objects the host uses.
    /// </summary>
    internal static void RegisterFailbox(ContainerBuilder c)
    {
        c.RegisterType<TestFailures>().SingleInstance();
        c.RegisterType<RecordingConsumerService>().As<IMessageQueueConsumerService>().InstancePerLifetimeScope();
        // AsSelf lets the test resolve the recording queue directly to inspect Sent.
        c.RegisterType<RecordingBackgroundWorkerQueue>().AsSelf().As<IBackgroundWorkerQueue>().SingleInstance();
        // Without a cache and a background worker (neither is registered in this test) the job
        // service treats every type as foreground, which is what the failbox retry needs.
        c.Register(ctx => new MessageQueueBackgroundJobService(null!, ctx.Resolve<IServiceProvider>(),
            ctx.Resolve<IOptions<KafkaClientSettings>>(), null!, ctx.Resolve<IMessageQueueConsumerService>(), ctx.Resolve<ILogger>())).InstancePerLifetimeScope();
    }
}
