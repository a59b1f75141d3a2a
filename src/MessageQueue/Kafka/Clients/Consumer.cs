/*
 * Wraps a byte-keyed Confluent consumer and turns its results into MessagePayload objects carrying
 * this instance's session id. Consume returns a payload, or null for a partition EOF, a conversion
 * failure or a retriable error; it backs off between repeated errors using a counter that resets
 * after any consume that does not throw. Commit accepts a payload only from this same instance and
 * within the age limit, then either stores the offset for background auto-commit or commits it
 * directly, depending on the constructor flag. Separate helpers manage partition assignment,
 * subscriptions and watermark queries, and PartitionRevoked is raised for revoked and lost
 * partitions alike.
 */
using Weltetor.Wildcat.Shared.MessageQueue.Kafka.Dtos;
using Confluent.Kafka;
using Serilog;
using Serilog.Events;
using System.Text;
using TopicPartitionOffset = Confluent.Kafka.TopicPartitionOffset;

namespace Weltetor.Wildcat.Shared.MessageQueue.Kafka.Clients;

public class Consumer : Client
{
    // When consume keeps failing (broker unreachable, deserializer issue, …) the
    // consumer briefly backs off between attempts. Retries log at Warning and only
    // escalate to Error every Nth consecutive failure per consumer instance, so a
    // broker outage doesn't flood the log pipeline.
    private static readonly TimeSpan _consumeErrorMaxBackoff = TimeSpan.FromSeconds(5);
    /// <summary>
    /// Serves twice: as the escalation interval in GetConsumeErrorLogLevel and as the cap on the
    /// exponent in GetConsumeErrorBackoff.
    /// </summary>
    private const int _consumeErrorEscalateEveryErrors = 10;

    private readonly IConsumer<byte[], byte[]> _consumer;
    private readonly TimeSpan _timeout;
    private readonly bool _willLogVerbose;
    private readonly bool _storeOffsets;
    /// <summary>
    /// Incremented only by HandleRetriableConsumeError and reset to zero in Consume once a consume
    /// call returns without a retriable exception.
    /// </summary>
    private int _consecutiveConsumeErrors;

    public Consumer(IKafkaClientSettings kafkaClientSettings, ILogger logger)
        : this(kafkaClientSettings, logger, storeOffsets: false) { }

    public Consumer(IKafkaClientSettings kafkaClientSettings, ILogger logger, bool storeOffsets)
        : base(logger)
    {
        // Raw Configs entries form the starting config. The typed settings applied afterwards
        // overwrite any keys they share with it.
        var config = kafkaClientSettings.Configs == null
            ? new ConsumerConfig()
            : new ConsumerConfig(new Dictionary<string, string>(kafkaClientSettings.Configs));

        config = FillInConfig(config, kafkaClientSettings);
        // Needed so end-of-partition comes back as a result, which Consume turns into IsAtEof =
        // true and a null return.
        config.EnablePartitionEof = true;
        config.GroupId = kafkaClientSettings.GroupId;
        config.AutoOffsetReset = kafkaClientSettings.AutoOffsetReset;

        _storeOffsets = storeOffsets;
        if (storeOffsets)
        {
            // With auto-store off, only offsets passed to StoreOffset in Commit are picked up by
            // the background commit. The ??= keeps an interval already set through Configs.
            config.EnableAutoCommit = true;
            config.EnableAutoOffsetStore = false;
            // Background commit of the stored positions every 1s — acknowledged offsets
            // move forward continuously even while the handler is busy, so a failover
            // never lands on a position older than ~1s.
            config.AutoCommitIntervalMs ??= 1000;
        }
        else
        {
            config.EnableAutoCommit = kafkaClientSettings.EnableAutoCommit;
        }
        // Maximum age of a payload that Commit will still accept when preserveOrder is false.
        _timeout = TimeSpan.FromMinutes(1);
        ConsumerSessionId = Guid.NewGuid();

        // Revoked and lost partitions both raise the same event, one call per partition, so
        // subscribers cannot tell the two cases apart.
        _consumer = new ConsumerBuilder<byte[], byte[]>(config)
            .SetPartitionsRevokedHandler((_, partitions) =>
            {
                foreach (var partition in partitions)
                {
                    PartitionRevoked?.Invoke(partition.Topic, partition.Partition.Value);
                }
            })
            .SetPartitionsLostHandler((_, partitions) =>
            {
                foreach (var partition in partitions)
                {
                    PartitionRevoked?.Invoke(partition.Topic, partition.Partition.Value);
                }
            })
            .Build();

        // Read once at construction, so later changes to the logger's minimum level do not switch
        // verbose logging on or off.
        _willLogVerbose = Logger is not null && Logger.IsEnabled(LogEventLevel.Verbose);
    }

    public event Action<string, int>? PartitionRevoked;

    public virtual IEnumerable<string> SubscribedTopics => _consumer.Subscription;

    public bool StoresOffsets => _storeOffsets;

    public virtual bool IsAtEof { get; private set; }

    /// <summary>
    /// Unique per consumer instance. Offsets committed under this id belong to this
    /// consumer; a partition reassigned (rebalance / pod restart) lands on a new
    /// consumer with a new id, so the queue store knows which observed offsets are
    /// still its own to commit.
    /// </summary>
    public Guid ConsumerSessionId { get; }

    /// <summary>
    /// Returns true only when the exception carries an Error that is not fatal. A null exception or
    /// a null Error gives false, and such exceptions then escape from Consume because its catch
    /// filter rejects them.
    /// </summary>
    public static bool IsRetriableConsumeError(ConsumeException? ex)
    {
        if (ex is null)
        {
            return false;
        }
        return ex.Error?.IsFatal == false;
    }

    /// <summary>
    /// With an interval of 10, errors 1–9 log as Warning, the 10th as Error, 11–19 as Warning, the
    /// 20th as Error, and so on.
    /// </summary>
    public static LogEventLevel GetConsumeErrorLogLevel(int consecutiveErrors)
    {
        if (consecutiveErrors % _consumeErrorEscalateEveryErrors != 0)
        {
            return LogEventLevel.Warning;
        }

        // Escalate so a genuinely stuck consumer still shows up in the usual
        // Error alerting.
        return LogEventLevel.Error;
    }

    public static TimeSpan GetConsumeErrorBackoff(int consecutiveErrors)
    {
        // No wait before the first retry, then a doubling delay between attempts,
        // capped at _consumeErrorMaxBackoff.
        if (consecutiveErrors <= 1)
        {
            return TimeSpan.Zero;
        }

        // Traced: 2 errors → 100 ms, 3 → 200 ms, 4 → 400 ms, 7 → 3200 ms, 8 → 6400 ms, capped to 5
        // s. Limiting the exponent to 10 keeps Math.Pow bounded however long the failures last.
        var exponent = Math.Min(consecutiveErrors - 2, _consumeErrorEscalateEveryErrors);
        var backoff = TimeSpan.FromMilliseconds(100d * Math.Pow(2, exponent));
        return backoff > _consumeErrorMaxBackoff ? _consumeErrorMaxBackoff : backoff;
    }

    public virtual MessagePayload? Consume(CancellationToken cancellationToken)
    {
        // Reset on every call so the flag reflects only the latest result.
        IsAtEof = false;
        ConsumeResult<byte[], byte[]>? result;
        try
        {
            // A retriable ConsumeException is absorbed with a backoff and a null return. Any other
            // exception propagates to the caller.
            result = _consumer.Consume(cancellationToken);
        }
        catch (ConsumeException ex) when (IsRetriableConsumeError(ex))
        {
            HandleRetriableConsumeError(ex, cancellationToken);
            return null;
        }

        _consecutiveConsumeErrors = 0;
        // A null result is reported as cancellation rather than as an empty message.
        if (result == null)
        {
            throw new OperationCanceledException();
        }

        if (Logger is not null && _willLogVerbose)
        {
            // ASCII decoding is used only for this log line, so any non-ASCII bytes show up as
            // '?'.
            var key = result.Message?.Key == null ? "null" : Encoding.ASCII.GetString(result.Message?.Key);
            var value = result.Message?.Value == null ? "null" : Encoding.ASCII.GetString(result.Message?.Value);
            var timestamp = result.Message?.Timestamp.UtcDateTime.ToString() ?? "null";
            var latency = result.Message?.Timestamp.UtcDateTime is null
                ? "00:00:00"
                : (DateTime.UtcNow - result.Message.Timestamp.UtcDateTime).ToString();

            if (result.IsPartitionEOF)
            {
                value = "EOF";
            }

            Logger.Verbose("[Consumer] [{Topic}/{Value}] [Consume] [{Timestamp}] [{Latency}] {Key}: {Data}", result.Topic, result.Partition.Value, timestamp, latency, key, value);
        }

        if (!result.IsPartitionEOF)
        {
            try
            {
                // Headers with duplicate keys keep the last value. Values are decoded as UTF-8,
                // and null header bytes map to a null string. Any exception while building the
                // payload is logged and the call returns null, with IsAtEof left false.
                var data = new MessagePayload(result.Topic, result.Message.Key, result.Message.Value, result.Message.Headers.GroupBy(i => i.Key).ToDictionary(g => g.Key, g => g.Last().GetValueBytes() is { } bytes ? Encoding.UTF8.GetString(bytes) : null!), result.Partition, ConsumerSessionId, result);
                return data;
            }
            catch (Exception ex)
            {
                Logger.Warning(ex, "Failed to convert message result into payload");
            }
        }
        else
        {
            IsAtEof = true;
        }

        return null;
    }

    public virtual void Commit(MessagePayloadMeta payloadMeta) => Commit(payloadMeta, false);

    /// <summary>
    /// Checks run in order: null meta, foreign session id (for example, a payload from a consumer
    /// replaced after a rebalance), metadata that is not a ConsumeResult, EOF or special offsets,
    /// then age. Each failed check returns without committing.
    /// </summary>
    public void Commit(MessagePayloadMeta payloadMeta, bool preserveOrder)
    {
        if (payloadMeta is null)
        {
            Logger.Warning($"Trying to commit with null Payload Meta Data.");
            return;
        }

        if (payloadMeta.ConsumerSessionId is not { } sessionId || sessionId != ConsumerSessionId)
        {
            Logger.Warning($"Trying to commit with different consumer client.");
            return;
        }

        if (payloadMeta?.Metadata is not ConsumeResult<byte[], byte[]> result)
        {
            return;
        }

        if (result.IsPartitionEOF || result.Offset.IsSpecial || result.Partition.IsSpecial)
        {
            return;
        }

        // Example: a payload consumed 70 s ago with preserveOrder false is refused. With
        // preserveOrder true the age check is skipped.
        if (!preserveOrder && (DateTime.Now - payloadMeta.Timestamp) > _timeout)
        {
            Logger.Warning("Message too old {KafkaConsumeDuration} has passed since consume was called max allowed duration is {KafkaConsumeMaxDuration}", DateTime.Now - payloadMeta.Timestamp, _timeout);
            return;
        }

        try
        {
            if (_storeOffsets)
            {
                // Advances the auto-committed position to result.Offset + 1 only —
                // the handler ran before this call, the offset is acknowledged.
                _consumer.StoreOffset(result);
            }
            else
            {
                // Synchronous commit of this single result, which records the position just after
                // it.
                _consumer.Commit(result);
            }
        }
        catch (Exception ex)
        {
            Logger.Warning(ex, "Kafka Commit");
            // Ordered callers get the exception so they learn the position did not advance. Other
            // callers only see the warning.
            if (preserveOrder)
            {
                throw;
            }
        }
    }

    /// <summary>
    /// Only partitions in the current assignment can be targeted; any other topic and partition
    /// pair throws.
    /// </summary>
    public virtual void Seek(string topic, int partition, long offset)
    {
        var assignedPartition = _consumer.Assignment.FirstOrDefault(i => i.Topic == topic && i.Partition == partition);
        if (assignedPartition == default)
        {
            throw new InvalidOperationException("Can only seek on partitions that has been assigned.");
        }

        _consumer.Seek(new TopicPartitionOffset(assignedPartition, offset));
    }

    public virtual IReadOnlyCollection<IAssignedTopic> GetCurrentAssignment()
    {
        var result = new List<IAssignedTopic>();
        // Groups the flat assignment by topic; for example t:0, t:2, u:1 becomes t with {0, 2} and
        // u with {1}.
        foreach (var assignment in _consumer.Assignment.Select(i => i.Topic).Distinct())
        {
            result.Add(new AssignedTopic(assignment, _consumer.Assignment.Where(i => i.Topic == assignment).Select(i => i.Partition)));
        }
        return result;
    }

    public virtual (long Low, long High) GetOffsets(string topic, int partition, TimeSpan timeout)
    {
        WatermarkOffsets watermarkOffsets;

        // A zero or negative timeout reads the watermarks the client already has cached, with no
        // broker call. A positive timeout queries the broker and blocks up to that long.
        if (timeout <= TimeSpan.Zero)
        {
            watermarkOffsets = _consumer.GetWatermarkOffsets(new TopicPartition(topic, partition));
        }
        else
        {
            watermarkOffsets = _consumer.QueryWatermarkOffsets(new TopicPartition(topic, partition), timeout);
        }

        return (watermarkOffsets.Low, watermarkOffsets.High);
    }

    public virtual void SetAssignment(IEnumerable<ITopicPartitionOffset> topicPartitionOffsets)
    {
        // The old assignment is dropped before anything else. Empty input, or an invalid
        // SpecialOffset thrown partway through, leaves the consumer with no assignment.
        _consumer.Unassign();
        var offsets = new List<TopicPartitionOffset>();
        // Duplicates are matched by case-insensitive topic and partition number, and the first
        // occurrence wins.
        foreach (var topicPartitionOffset in topicPartitionOffsets.DistinctBy(i => $"{i.Topic.ToLowerInvariant()}_{i.Partition.ToString()}"))
        {
            var partition = new TopicPartition(topicPartitionOffset.Topic, topicPartitionOffset.Partition);
            var offset = topicPartitionOffset.SpecialOffset switch
            {
                SpecialOffset.Beginning => new TopicPartitionOffset(partition, Offset.Beginning),
                SpecialOffset.End => new TopicPartitionOffset(partition, Offset.End),
                SpecialOffset.Stored => new TopicPartitionOffset(partition, Offset.Stored),
                SpecialOffset.None => new TopicPartitionOffset(partition, topicPartitionOffset.Offset),
                _ => throw new InvalidOperationException("Invalid SpecialOffset"),
            };
            offsets.Add(offset);
        }
        if (offsets.Any())
        {
            _consumer.Assign(offsets);
        }
    }

    public virtual void Subscribe(string topic)
    {
        // Matched case-insensitively. Because a new Subscribe call replaces the whole
        // subscription, the existing topics are carried over with the new one appended.
        if (_consumer.Subscription.Any(i => string.Equals(i, topic, StringComparison.OrdinalIgnoreCase)))
        {
            Logger.Warning("Already subscribed to {KafkaTopic}", topic);
            return;
        }

        _consumer.Subscribe(_consumer.Subscription.Concat([topic]).ToList());

        if (Logger is not null && _willLogVerbose)
        {
            Logger.Verbose("[Consumer] [{Topic}] [Subscribe]", topic);
        }
    }

    public virtual void Subscribe(IEnumerable<string> topic)
    {
        // Replaces the entire subscription with the given topics, deduplicated case-insensitively.
        // The verbose log below still lists every input item, including duplicates.
        _consumer.Subscribe(topic.DistinctBy(i => i.ToLowerInvariant()));
        if (Logger is not null && _willLogVerbose)
        {
            foreach (var item in topic)
            {
                Logger.Verbose("[Consumer] [{Topic}] [Subscribe]", item);
            }
        }
    }

    public virtual void Unsubscribe(string topic)
    {
        // Snapshots the topics first, drops every subscription, then resubscribes to all but the
        // given topic (compared case-insensitively).
        var currentlySubscribed = _consumer.Subscription.ToList();
        _consumer.Unsubscribe();
        var missingSubscription = new List<string>();
        foreach (var item in currentlySubscribed)
        {
            if (string.Equals(item, topic, StringComparison.OrdinalIgnoreCase))
            {
                if (Logger is not null && _willLogVerbose)
                {
                    Logger.Verbose("[Consumer] [{Topic}] [Unsubscribe]", item);
                }
                continue;
            }
            missingSubscription.Add(item);
        }
        Subscribe(missingSubscription);
    }

    public virtual void Unsubscribe()
    {
        _consumer.Unsubscribe();
        if (Logger is not null && _willLogVerbose)
        {
            Logger.Verbose("[Consumer] Unsubscribed all");
        }
    }

    protected override void Dispose(bool disposing)
    {
        // Close runs before Dispose so the consumer leaves its group before the native handle is
        // released.
        _consumer?.Close();
        _consumer?.Dispose();
        base.Dispose(disposing);
    }

    private void HandleRetriableConsumeError(ConsumeException ex, CancellationToken cancellationToken)
    {
        // The pre-increment means the first error counts as 1, which gives no wait and a
        // Warning-level log.
        var consecutiveErrors = ++_consecutiveConsumeErrors;
        Logger?.Write(
            GetConsumeErrorLogLevel(consecutiveErrors),
            ex,
            "[Consumer] [{Topic}/{Partition}] consume error {KafkaErrorCode}, continuing ({ConsecutiveConsumeErrors} consecutive): {KafkaErrorReason}",
            ex.ConsumerRecord?.Topic,
            ex.ConsumerRecord?.Partition.Value,
            ex.Error.Code,
            consecutiveErrors,
            ex.Error.Reason);

        var backoff = GetConsumeErrorBackoff(consecutiveErrors);
        if (backoff > TimeSpan.Zero)
        {
            // Waiting on the token's handle lets cancellation cut the backoff short instead of
            // sleeping the full delay.
            cancellationToken.WaitHandle.WaitOne(backoff);
        }
    }
}
