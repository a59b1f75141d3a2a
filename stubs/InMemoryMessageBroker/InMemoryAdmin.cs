// Stands in for the Kafka admin client (MessageQueue/Clients/Admin.cs): manages topics of the in-process MessageBroker.
using Weltetor.Wildcat.Shared.MessageQueue;
using Weltetor.Wildcat.Shared.MessageQueue.Clients;
using Partition = Weltetor.Wildcat.Shared.MessageQueue.Partition;

namespace Weltetor.Wildcat.Stubs.InMemoryMessageBroker;

/// <summary>
/// Topic admin with the prefix handling of the Kafka admin: names go in without the prefix, the
/// prefix is added on the broker and stripped (and foreign topics skipped) on the way out.
/// </summary>
public class InMemoryAdmin : IAdmin
{
    private readonly MessageBroker _broker;
    private readonly string _topicPrefix;

    public InMemoryAdmin(MessageBroker broker, string? topicPrefix)
    {
        _broker = broker;
        _topicPrefix = topicPrefix ?? string.Empty;
    }

    public IReadOnlyCollection<ITopic> GetTopics(bool includeOffsets)
    {
        return GetTopics(includeOffsets, null);
    }

    public IReadOnlyCollection<ITopic> GetTopics(bool includeOffsets, IReadOnlyCollection<string>? topicNames)
    {
        var wanted = topicNames?.Where(i => !string.IsNullOrWhiteSpace(i)).Select(i => _topicPrefix + i).ToHashSet(StringComparer.OrdinalIgnoreCase);
        var result = new List<ITopic>();
        foreach (var (name, partitions) in _broker.ListTopics())
        {
            if (!name.StartsWith(_topicPrefix, StringComparison.Ordinal) || (wanted != null && !wanted.Contains(name)))
                continue;

            var list = new List<IPartition>();
            for (var i = 0; i < partitions; i++)
            {
                var partition = new Partition(i);
                if (includeOffsets)
                {
                    var (low, high) = _broker.GetWatermarks(name, i);
                    partition.SetOffsets(low, high);
                }

                list.Add(partition);
            }

            result.Add(new Topic(name.Substring(_topicPrefix.Length), list));
        }

        return result;
    }

    /// <summary>
    /// Watermarks and, per partition, each group's committed offset (a null consumer when no group
    /// committed there), for the lag in <see cref="ITopic.GetMaxUnconsumed"/>.
    /// </summary>
    public Task<IReadOnlyCollection<ITopic>> GetTopicInfoAsync(IReadOnlyCollection<string> topics)
    {
        var result = GetTopics(true).Where(i => topics.Any(x => string.Equals(x, i.Name, StringComparison.OrdinalIgnoreCase))).ToList();
        var groups = _broker.GetGroups();
        foreach (var topic in result)
        {
            foreach (Partition partition in topic.Partitions)
            {
                foreach (var group in groups)
                {
                    var offset = _broker.GetCommitted(group, _topicPrefix + topic.Name, partition.Number);
                    if (offset != null)
                        partition.AddConsumer(new PartitionConsumer(group, offset));
                }

                if (partition.Consumers == null)
                    partition.AddConsumer(null);
            }
        }

        return Task.FromResult<IReadOnlyCollection<ITopic>>(result);
    }

    /// <summary>
    /// Same config as the Kafka admin writes: non-positive retention becomes "-1", a fixed
    /// "max.message.bytes", partitions clamped to at least 1. An existing topic is left as it is.
    /// </summary>
    public Task CreateTopic(MessageQueueTopicSettings messageQueueTopicSettings)
    {
        if (string.IsNullOrWhiteSpace(messageQueueTopicSettings.Name))
            throw new ApplicationException("Name is missing when trying to create kafka topic.");

        var configs = new Dictionary<string, string>();
        if (messageQueueTopicSettings.RetationBytes.HasValue)
            configs["retention.bytes"] = messageQueueTopicSettings.RetationBytes.Value > 0 ? messageQueueTopicSettings.RetationBytes.Value.ToString() : "-1";
        if (messageQueueTopicSettings.RetentionTime.HasValue)
            configs["retention.ms"] = messageQueueTopicSettings.RetentionTime.Value > TimeSpan.Zero ? ((long)messageQueueTopicSettings.RetentionTime.Value.TotalMilliseconds).ToString() : "-1";
        configs["max.message.bytes"] = "10485880";

        messageQueueTopicSettings.Partitions = Math.Clamp(messageQueueTopicSettings.Partitions, 1, 100000);
        _broker.CreateTopic(_topicPrefix + messageQueueTopicSettings.Name, messageQueueTopicSettings.Partitions, configs);
        return Task.CompletedTask;
    }

    public Task DeleteTopic(string topicName)
    {
        _broker.DeleteTopic(_topicPrefix + topicName);
        return Task.CompletedTask;
    }

    public Task<Dictionary<string, string>> GetTopicConfig(string topic)
    {
        return Task.FromResult(_broker.GetConfig(_topicPrefix + topic));
    }

    public Task SetTopicConfig(string topicName, string config, string value)
    {
        _broker.SetConfig(_topicPrefix + topicName, config, value);
        return Task.CompletedTask;
    }

    public Task SetPartitions(string topicName, int partitions)
    {
        _broker.SetPartitions(_topicPrefix + topicName, partitions);
        return Task.CompletedTask;
    }

    public void Dispose()
    {
    }
}
