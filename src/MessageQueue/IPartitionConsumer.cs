namespace Weltetor.Wildcat.Shared.MessageQueue;

/// <summary>
/// Contains information about consumers and stored offsets in partition
/// </summary>
public interface IPartitionConsumer
{
    /// <summary>
    /// Consumer name
    /// </summary>
    string ConsumerName { get; }
    /// <summary>
    /// Stored offset
    /// </summary>
    long? Offset { get; }
}
