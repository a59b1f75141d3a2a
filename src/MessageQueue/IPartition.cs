namespace Weltetor.Wildcat.Shared.MessageQueue;

/// <summary>
/// Contains information about partition
/// </summary>
public interface IPartition
{
    /// <summary>
    /// Number of <see cref="IPartition"/>
    /// </summary>
    int Number { get; }
    
    /// <summary>
    /// First known message
    /// </summary>
    long? Start { get; }
    
    /// <summary>
    /// Last known message
    /// </summary>
    long? End { get; }
    
    /// <summary>
    /// All <see cref="IPartitionConsumer" /> in this <see cref="IPartition" />
    /// </summary>
    IReadOnlyCollection<IPartitionConsumer> Consumers { get; }
}
