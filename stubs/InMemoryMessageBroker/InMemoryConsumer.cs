// Stands in for the Kafka consumer (MessageQueue/Clients/Consumer.cs): reads from the in-process MessageBroker.
using System.Text;
using Weltetor.Wildcat.Shared.MessageQueue;
using Weltetor.Wildcat.Shared.MessageQueue.Clients;

namespace Weltetor.Wildcat.Stubs.InMemoryMessageBroker;

/// <summary>
/// A group member that either subscribes to topics (partitions shared among the group's subscribed
/// members, each starting at the group's committed offset, else at the beginning) or is assigned
/// partitions at a position. Topic names are given without the prefix; the envelopes it hands out
/// carry the prefixed topic in their payload and the bare topic as <c>Topic</c>. Consume waits a
/// short while for a record and returns null when caught up. Commit stores the next offset for the
/// group.
/// </summary>
public class InMemoryConsumer : IConsumer, IPartitionRevocationSource
{
    private static readonly TimeSpan _pollWait = TimeSpan.FromMilliseconds(100);

    private readonly MessageBroker _broker;
    private readonly string _group;
    private readonly string _topicPrefix;
    private readonly object _gate = new();
    private readonly Dictionary<(string Topic, int Partition), long> _positions = new();
    // Replaced as a whole, never changed in place, so the broker can read it without the lock.
    private volatile HashSet<string> _subscription = new(StringComparer.Ordinal);
    private int _next;

    public InMemoryConsumer(MessageBroker broker, string group, string? topicPrefix, bool storeOffsets)
    {
        _broker = broker;
        _group = group;
        _topicPrefix = topicPrefix ?? string.Empty;
        StoresOffsets = storeOffsets;
        Id = Guid.NewGuid();
    }

    public event Action<string, int>? PartitionRevoked;

    public Guid Id { get; }

    public bool StoresOffsets { get; }

    public IEnvelope Consume(CancellationToken cancelationToken)
    {
        cancelationToken.ThrowIfCancellationRequested();

        var record = Next(out var topic, out var partition);
        if (record == null && _broker.WaitForAppend(_pollWait, cancelationToken))
            record = Next(out topic, out partition);

        cancelationToken.ThrowIfCancellationRequested();
        if (record == null)
            return null!;

        var payload = new MessagePayload(topic, Encoding.UTF8.GetBytes(record.Key ?? string.Empty), record.Value,
            new Dictionary<string, string>(record.Headers), partition, Id, record.Offset);

        // Records without headers, an "EventName" header or a key are skipped (and committed when
        // offsets are not stored), as the Kafka consumer does.
        if (payload.Headers.Count == 0 || !payload.Headers.ContainsKey("EventName") || string.IsNullOrEmpty(payload.Key))
        {
            if (!StoresOffsets)
                CommitMetadata(payload.Metadata);
            return null!;
        }

        return new Envelope(_topicPrefix, payload);
    }

    public void SetSubscription(IEnumerable<string> topics)
    {
        lock (_gate)
        {
            _positions.Clear();
            _subscription = topics.Select(i => _topicPrefix + i).ToHashSet(StringComparer.Ordinal);
        }

        _broker.Join(_group, this);
    }

    /// <summary>
    /// Explicit position (None), Beginning, End, or Stored (the group's committed offset, else the
    /// beginning).
    /// </summary>
    public void SetAssign(IReadOnlyCollection<AssignPartition> partitions)
    {
        lock (_gate)
        {
            _subscription = new HashSet<string>(StringComparer.Ordinal);
            _positions.Clear();
            foreach (var item in partitions)
            {
                var topic = _topicPrefix + item.Topic;
                var (low, high) = _broker.GetWatermarks(topic, item.Partition);
                _positions[(topic, item.Partition)] = item.AssignType switch
                {
                    AssignPositionType.None => item.Position,
                    AssignPositionType.Beginning => low,
                    AssignPositionType.End => high,
                    _ => _broker.GetCommitted(_group, topic, item.Partition) ?? low
                };
            }
        }

        _broker.Leave(_group, this);
    }

    public void Commit(IEnvelope envelope)
    {
        var metadata = envelope?.GetPayload()?.Metadata;
        if (metadata == null)
            return;

        lock (_gate)
        {
            // Only records of partitions this consumer still reads are committed.
            if (!_positions.ContainsKey((metadata.Topic, metadata.Partition)))
                return;
        }

        CommitMetadata(metadata);
    }

    public void Dispose()
    {
        _broker.Leave(_group, this);
    }

    internal bool IsSubscribedTo(string topic)
    {
        return _subscription.Contains(topic);
    }

    private void CommitMetadata(MessagePayloadMeta metadata)
    {
        if (metadata.ConsumerSessionId != Id || metadata.Metadata is not long offset)
            return;

        _broker.Commit(_group, metadata.Topic, metadata.Partition, offset + 1);
    }

    private MessageBroker.Record? Next(out string topic, out int partition)
    {
        lock (_gate)
        {
            if (_subscription.Count > 0)
                Rebalance();

            var owned = _positions.Keys.ToList();
            for (var i = 0; i < owned.Count; i++)
            {
                var key = owned[(_next + i) % owned.Count];
                var record = _broker.Read(key.Topic, key.Partition, _positions[key]);
                if (record == null)
                    continue;

                _next = (_next + i + 1) % owned.Count;
                _positions[key] = record.Offset + 1;
                topic = key.Topic;
                partition = key.Partition;
                return record;
            }
        }

        topic = string.Empty;
        partition = -1;
        return null;
    }

    /// <summary>
    /// Takes up newly owned partitions at the group's committed offset and drops (and reports)
    /// partitions now owned by another member.
    /// </summary>
    private void Rebalance()
    {
        var owned = new HashSet<(string, int)>();
        foreach (var topic in _subscription)
        {
            foreach (var partition in _broker.GetOwnedPartitions(_group, topic, this))
            {
                owned.Add((topic, partition));
                if (!_positions.ContainsKey((topic, partition)))
                    _positions[(topic, partition)] = _broker.GetCommitted(_group, topic, partition) ?? _broker.GetWatermarks(topic, partition).Low;
            }
        }

        foreach (var key in _positions.Keys.Where(i => !owned.Contains(i)).ToList())
        {
            _positions.Remove(key);
            PartitionRevoked?.Invoke(key.Topic.StartsWith(_topicPrefix, StringComparison.Ordinal) ? key.Topic.Substring(_topicPrefix.Length) : key.Topic, key.Partition);
        }
    }
}
