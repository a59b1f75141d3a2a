// Stands in for the Kafka broker (no broker can be installed here): the in-process message log
// behind InMemoryMessageQueueFactory.
using System.Text;

namespace Weltetor.Wildcat.Stubs.InMemoryMessageBroker;

/// <summary>
/// An in-process broker: per-topic partition logs with offsets, per-group committed offsets,
/// subscription membership per group, and topic config ("retention.bytes", "retention.ms",
/// "max.message.bytes"). Retention is applied on append; the low watermark moves past dropped
/// records. Topic names are stored as given (the clients add the prefix). Thread safe.
/// </summary>
public class MessageBroker
{
    public const long DefaultRetentionMs = 604800000;

    private readonly object _gate = new();
    private readonly Dictionary<string, TopicLog> _topics = new(StringComparer.Ordinal);
    private readonly Dictionary<(string Group, string Topic, int Partition), long> _committed = new();
    private readonly Dictionary<string, List<InMemoryConsumer>> _members = new(StringComparer.Ordinal);
    private TaskCompletionSource _appended = NewSignal();

    public bool TopicExists(string topic)
    {
        lock (_gate) return _topics.ContainsKey(topic);
    }

    public IReadOnlyList<(string Name, int Partitions)> ListTopics()
    {
        lock (_gate) return _topics.Select(i => (i.Key, i.Value.Partitions.Count)).ToList();
    }

    /// <summary>
    /// Returns false when the topic already exists (its partitions and config stay as they are).
    /// </summary>
    public bool CreateTopic(string topic, int partitions, IDictionary<string, string> config)
    {
        if (string.IsNullOrWhiteSpace(topic)) throw new ArgumentException("Topic name is missing.", nameof(topic));
        if (partitions < 1) throw new ArgumentOutOfRangeException(nameof(partitions), "A topic needs at least one partition.");

        lock (_gate)
        {
            if (_topics.ContainsKey(topic)) return false;

            var log = new TopicLog();
            log.Config["retention.bytes"] = "-1";
            log.Config["retention.ms"] = DefaultRetentionMs.ToString();
            foreach (var item in config) log.Config[item.Key] = item.Value;
            for (var i = 0; i < partitions; i++) log.Partitions.Add(new PartitionLog());
            _topics.Add(topic, log);
            return true;
        }
    }

    public void DeleteTopic(string topic)
    {
        lock (_gate)
        {
            if (!_topics.Remove(topic)) throw new InvalidOperationException($"Unknown topic {topic}.");
            foreach (var key in _committed.Keys.Where(i => i.Topic == topic).ToList()) _committed.Remove(key);
        }
    }

    public Dictionary<string, string> GetConfig(string topic)
    {
        lock (_gate) return new Dictionary<string, string>(GetTopic(topic).Config);
    }

    public void SetConfig(string topic, string name, string value)
    {
        lock (_gate)
        {
            var log = GetTopic(topic);
            if ((name == "retention.bytes" || name == "retention.ms") && !long.TryParse(value, out _))
                throw new ArgumentException($"Invalid value {value} for {name}.");
            log.Config[name] = value;
            ApplyRetention(log);
        }
    }

    /// <summary>
    /// Partitions can only grow, as on Kafka.
    /// </summary>
    public void SetPartitions(string topic, int partitions)
    {
        lock (_gate)
        {
            var log = GetTopic(topic);
            if (partitions <= log.Partitions.Count)
                throw new InvalidOperationException($"Topic {topic} has {log.Partitions.Count} partitions, it can only grow.");
            while (log.Partitions.Count < partitions) log.Partitions.Add(new PartitionLog());
        }
    }

    public int GetPartitionCount(string topic)
    {
        lock (_gate) return GetTopic(topic).Partitions.Count;
    }

    /// <summary>
    /// Appends a record and returns its offset. A null partition picks one from the key.
    /// </summary>
    public (int Partition, long Offset) Append(string topic, int? partition, string? key, byte[] value, IReadOnlyDictionary<string, string> headers)
    {
        lock (_gate)
        {
            var log = GetTopic(topic);
            if (log.Config.TryGetValue("max.message.bytes", out var max) && long.TryParse(max, out var maxBytes) && maxBytes > 0 && value.Length > maxBytes)
                throw new InvalidOperationException($"Message of {value.Length} bytes is larger than max.message.bytes {maxBytes} of {topic}.");

            var number = partition ?? PickPartition(key, log);
            if (number < 0 || number >= log.Partitions.Count)
                throw new ArgumentOutOfRangeException(nameof(partition), $"Topic {topic} has no partition {number}.");

            var partitionLog = log.Partitions[number];
            var record = new Record(partitionLog.End, key, value, new Dictionary<string, string>(headers), DateTime.UtcNow);
            partitionLog.Records.Add(record);
            partitionLog.End++;
            ApplyRetention(log);

            var signal = _appended;
            _appended = NewSignal();
            signal.TrySetResult();
            return (number, record.Offset);
        }
    }

    public (long Low, long High) GetWatermarks(string topic, int partition)
    {
        lock (_gate)
        {
            var log = GetTopic(topic).Partitions[partition];
            return (log.Start, log.End);
        }
    }

    /// <summary>
    /// The first record at or after the offset, or null when the partition is caught up.
    /// </summary>
    public Record? Read(string topic, int partition, long offset)
    {
        lock (_gate)
        {
            if (!_topics.TryGetValue(topic, out var log) || partition >= log.Partitions.Count) return null;
            var partitionLog = log.Partitions[partition];
            if (offset >= partitionLog.End) return null;
            var index = (int)(Math.Max(offset, partitionLog.Start) - partitionLog.Start);
            return partitionLog.Records[index];
        }
    }

    public long? GetCommitted(string group, string topic, int partition)
    {
        lock (_gate) return _committed.TryGetValue((group, topic, partition), out var offset) ? offset : null;
    }

    /// <summary>
    /// Stores the next offset the group reads, as Kafka does (the consumed offset + 1).
    /// </summary>
    public void Commit(string group, string topic, int partition, long nextOffset)
    {
        lock (_gate)
        {
            GetTopic(topic);
            _committed[(group, topic, partition)] = nextOffset;
        }
    }

    public IReadOnlyList<string> GetGroups()
    {
        lock (_gate) return _committed.Keys.Select(i => i.Group).Distinct().ToList();
    }

    /// <summary>
    /// Waits until a record is appended anywhere, or the timeout passes.
    /// </summary>
    public bool WaitForAppend(TimeSpan timeout, CancellationToken cancellationToken)
    {
        Task signal;
        lock (_gate) signal = _appended.Task;
        try
        {
            return signal.Wait(timeout, cancellationToken);
        }
        catch (OperationCanceledException)
        {
            return false;
        }
    }

    internal void Join(string group, InMemoryConsumer consumer)
    {
        lock (_gate)
        {
            if (!_members.TryGetValue(group, out var members)) _members[group] = members = new List<InMemoryConsumer>();
            if (!members.Contains(consumer)) members.Add(consumer);
        }
    }

    internal void Leave(string group, InMemoryConsumer consumer)
    {
        lock (_gate)
        {
            if (_members.TryGetValue(group, out var members)) members.Remove(consumer);
        }
    }

    /// <summary>
    /// The partitions of a topic a subscribed member owns: partitions are shared round-robin among
    /// the members of the group subscribed to the topic, in the order they joined.
    /// </summary>
    internal IReadOnlyList<int> GetOwnedPartitions(string group, string topic, InMemoryConsumer consumer)
    {
        lock (_gate)
        {
            if (!_topics.TryGetValue(topic, out var log) || !_members.TryGetValue(group, out var members)) return [];
            var subscribed = members.Where(i => i.IsSubscribedTo(topic)).ToList();
            var index = subscribed.IndexOf(consumer);
            if (index < 0) return [];
            return Enumerable.Range(0, log.Partitions.Count).Where(i => i % subscribed.Count == index).ToList();
        }
    }

    private static int PickPartition(string? key, TopicLog log)
    {
        if (string.IsNullOrEmpty(key)) return log.NextPartition++ % log.Partitions.Count;
        // FNV-1a over the key bytes: the same key always lands on the same partition.
        uint hash = 2166136261;
        foreach (var b in Encoding.UTF8.GetBytes(key)) hash = (hash ^ b) * 16777619;
        return (int)(hash % (uint)log.Partitions.Count);
    }

    private static void ApplyRetention(TopicLog log)
    {
        if (!long.TryParse(log.Config.GetValueOrDefault("retention.bytes"), out var retentionBytes)) retentionBytes = -1;
        if (!long.TryParse(log.Config.GetValueOrDefault("retention.ms"), out var retentionMs)) retentionMs = -1;
        var oldest = retentionMs > 0 ? DateTime.UtcNow.AddMilliseconds(-retentionMs) : DateTime.MinValue;

        foreach (var partition in log.Partitions)
        {
            var bytes = partition.Records.Sum(i => (long)i.Value.Length);
            while (partition.Records.Count > 0 &&
                   ((retentionBytes >= 0 && bytes > retentionBytes) || partition.Records[0].Timestamp < oldest))
            {
                bytes -= partition.Records[0].Value.Length;
                partition.Records.RemoveAt(0);
                partition.Start++;
            }
        }
    }

    private TopicLog GetTopic(string topic)
    {
        return _topics.TryGetValue(topic, out var log) ? log : throw new InvalidOperationException($"Unknown topic {topic}.");
    }

    private static TaskCompletionSource NewSignal() => new(TaskCreationOptions.RunContinuationsAsynchronously);

    public sealed record Record(long Offset, string? Key, byte[] Value, IReadOnlyDictionary<string, string> Headers, DateTime Timestamp);

    private sealed class TopicLog
    {
        public List<PartitionLog> Partitions { get; } = new();
        public Dictionary<string, string> Config { get; } = new(StringComparer.Ordinal);
        public int NextPartition { get; set; }
    }

    private sealed class PartitionLog
    {
        public List<Record> Records { get; } = new();
        public long Start { get; set; }
        public long End { get; set; }
    }
}
