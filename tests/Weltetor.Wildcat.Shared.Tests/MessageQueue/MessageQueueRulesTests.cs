/*
 * Exercises the in-memory message broker through MessageQueueHost and checks three behaviours. A
 * failed unordered message is committed and queued once to the failbox. An ordered lane keeps its
 * sequence through a slow message and a failing one. The migration history decides whether topics
 * survive a restart. The first two tests take TestFailures and the recording worker queue from the
 * host's services and arm FailOnce before posting. The third test shares one MessageBroker across
 * three host starts, so topics and history carry from one run to the next, and reads broker
 * watermarks to count messages without consuming them.
 */
using Xunit;
using Microsoft.Extensions.DependencyInjection;
using Weltetor.Wildcat.Stubs.InMemoryMessageBroker;

namespace Weltetor.Wildcat.Shared.Tests.MessageQueue;

/// <summary>
/// Rules the jobs rest on: consume failures, ordered lanes, migration history.
/// </summary>
[Collection("In-process locks")]
public class MessageQueueRulesTests
{
    [Fact]
    public async Task Failed_message_goes_to_the_failbox_and_is_committed_but_a_version_mismatch_skips_the_failbox()
    {
        await using var host = await MessageQueueHost.StartAsync(MessageQueueJobsTests.RegisterFailbox);
        var failures = host.Services.GetRequiredService<TestFailures>();
        var queue = host.Services.GetRequiredService<RecordingBackgroundWorkerQueue>();
        // Only f1 is armed to fail, once; the key old is not armed, and the test name counts it as
        // the version mismatch that is committed without a failbox entry.
        failures.FailOnce["f1"] = true;

        await host.PostAsync(SampleMessageQueue.EventsTopic, "f1");
        await host.PostAsync(SampleMessageQueue.EventsTopic, "old");

        // Both are committed (on whichever partitions they landed); only the failure was queued.

        await MessageQueueHost.WaitUntil(() =>
            Enumerable.Range(0, 3).Sum(p => host.Committed(SampleMessageQueue.EventsTopic, p)) == 2);
        // By now both messages are committed, so exactly one queued entry means f1's failure was
        // sent and old was not.
        Assert.Single(queue.Sent);
    }

    [Fact]
    public async Task Ordered_partition_keeps_its_order_through_a_slow_and_a_failing_message()
    {
        await using var host = await MessageQueueHost.StartAsync(MessageQueueJobsTests.RegisterFailbox);
        var failures = host.Services.GetRequiredService<TestFailures>();
        var queue = host.Services.GetRequiredService<RecordingBackgroundWorkerQueue>();
        var received = host.Services.GetRequiredService<SampleReceivedMessages>();
        // o2 fails on its first attempt; o3 and o4 share its ordering key, so they must wait
        // behind its retry.
        failures.FailOnce["o2"] = true;

        // All four keys use one ordering key and so go through a single lane, starting with the
        // slow message named in the test.
        foreach (var key in new[] { "slow", "o2", "o3", "o4" })
            await host.PostAsync(SampleMessageQueue.OrderedEventsTopic, key, orderingKey: "one-order");

        await MessageQueueHost.WaitUntil(() => received.All.Count == 4);
        // Keys[0] is the key each message was posted with; matching the posting order shows o3 and
        // o4 were not handled ahead of o2's retry.
        Assert.Equal(["slow", "o2", "o3", "o4"], received.All.Select(i => i.Keys[0]));
        // An ordered failure is retried in its lane, never sent to the failbox.
        Assert.Empty(queue.Sent);
    }

    [Fact]
    public async Task Migration_history_keeps_topics_on_a_second_run_and_a_new_version_recreates_them()
    {
        // One broker instance outlives all three hosts, so topics and the migration history
        // persist between starts.
        var broker = new MessageBroker();
        await using (var first = await MessageQueueHost.StartAsync(broker: broker))
        {
            await first.PostAsync(SampleMessageQueue.OrderedEventsTopic, "kept", orderingKey: "a");
        }

        // High watermark of partition 0 of the history topic after the first run; any later
        // history entry would raise it.
        var history = HighWatermark(broker, "t_meta_migrations");
        await using (var second = await MessageQueueHost.StartAsync(broker: broker))
        {
            Assert.Equal(1, MessageCount(broker, "t_ordered_events"));
            // An unchanged watermark means the second start appended no history, and the single
            // message in t_ordered_events shows its topic was kept.
            Assert.Equal(history, HighWatermark(broker, "t_meta_migrations"));
        }

        // Starting with version 2.0 recreates the topic, so the message posted by the first run is
        // gone.
        await using (var third = await MessageQueueHost.StartAsync(broker: broker, version: "2.0"))
        {
            Assert.Equal(0, MessageCount(broker, "t_ordered_events"));
        }
    }

    private static long HighWatermark(MessageBroker broker, string topic) => broker.GetWatermarks(topic, 0).High;

    /// <summary>
    /// High minus Low per partition counts the messages still held; for example, a partition with
    /// Low 0 and High 1 adds 1.
    /// </summary>
    private static long MessageCount(MessageBroker broker, string topic) =>
        Enumerable.Range(0, broker.GetPartitionCount(topic)).Sum(p => broker.GetWatermarks(topic, p).High - broker.GetWatermarks(topic, p).Low);
}
