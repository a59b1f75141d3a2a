namespace Weltetor.Wildcat.Shared.MessageQueue;

/// <summary>
/// Partitions must be positive for ordered posting to accept the topic.
/// </summary>
public class TopicSettings
{
    public int Partitions { get; set; }

    /// <summary>
    /// Gets or sets the retention time in milliseconds
    /// </summary>
    public long RetensionMilliseconds { get; set; }

    /// <summary>
    /// Gets or sets the max number of bytes the topic should store
    /// </summary>
    public long MaxRetensionBytes { get; set; }

    public string Version { get; set; } = null!;

    public int MaxConsumerTasks { get; set; }

    public bool PreserveOrder { get; set; }
}
