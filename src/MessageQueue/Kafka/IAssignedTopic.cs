namespace Weltetor.Wildcat.Shared.MessageQueue.Kafka;

/// <summary>
/// Contains information about assigned topic at the broker
/// </summary>
public interface IAssignedTopic
{
    /// <summary>
    /// Topic name
    /// </summary>
    public string Name { get; }
    /// <summary>
    /// Collection of partition numbers
    /// </summary>
    public IReadOnlyCollection<int> Partitions { get; }
}
