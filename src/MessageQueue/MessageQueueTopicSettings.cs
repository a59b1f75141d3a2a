/*
 * Holds the settings of one topic, which may contain nested topic settings.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue;

public class MessageQueueTopicSettings
{
    public string? Name { get; set; }

    public int Partitions { get; set; }

    public TimeSpan? RetentionTime { get; set; }

    public long? RetationBytes { get; set; }

    public Version? TopicVersion { get; set; }

    public ICollection<MessageQueueTopicSettings>? TopicSettings { get; set; }

    /// <summary>
    /// Copies the scalar settings under a new name with a cloned version and drops the nested
    /// settings. TopicVersion must be set, because it is dereferenced without a null check.
    /// </summary>
    public MessageQueueTopicSettings CopyWithName(string newName)
    {
        return new MessageQueueTopicSettings
        {
            Name = newName,
            Partitions = Partitions,
            RetationBytes = RetationBytes,
            RetentionTime = RetentionTime,
            TopicVersion = TopicVersion!.Clone() as Version,
            TopicSettings = null
        };
    }
}
