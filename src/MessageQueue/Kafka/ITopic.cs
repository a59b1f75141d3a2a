namespace Weltetor.Wildcat.Shared.MessageQueue.Kafka;

/// <summary>
/// Contain information about <see cref="ITopic"/>
/// </summary>
public interface ITopic
{
    /// <summary>
    /// Contains information about the error (null if no error)
    /// </summary>
    public IError Error { get; }
    /// <summary>
    /// Topic name
    /// </summary>
    public string Name { get; }
    /// <summary>
    /// Collection of partitions
    /// </summary>
    public IReadOnlyCollection<IPartition> Partitions { get; }
}
