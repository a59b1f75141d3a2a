/*
 * Disposable admin client for message-queue topics: lists topics with or without offsets,
 * optionally filtered by name, fetches topic info, creates and deletes topics, reads or sets
 * single config entries, and sets partition counts.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Clients;

public interface IAdmin: IDisposable
{
    IReadOnlyCollection<ITopic> GetTopics(bool includeOffsets);
    IReadOnlyCollection<ITopic> GetTopics(bool includeOffsets, IReadOnlyCollection<string> topicNames);
    Task<IReadOnlyCollection<ITopic>> GetTopicInfoAsync(IReadOnlyCollection<string> topics);
    Task CreateTopic(MessageQueueTopicSettings messageQueueTopicSettings);
    Task DeleteTopic(string topicName);
    Task<Dictionary<string, string>> GetTopicConfig(string topic);
    Task SetTopicConfig(string topicName, string config, string value);
    Task SetPartitions(string topicName, int partitions);
}
