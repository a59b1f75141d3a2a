namespace Weltetor.Wildcat.Shared.MessageQueue.Kafka;

public interface IDeliveryResult
{
    /// <summary>
    /// Partition and Offset are -1 when Success is false.
    /// </summary>
    public bool Success { get; }
    /// <summary>
    /// Topic name
    /// </summary>
    public string Topic { get; }
    /// <summary>
    /// Partition number (-1 on error)
    /// </summary>
    public int Partition { get; }
    /// <summary>
    /// Offset position of message in partition (-1 on error)
    /// </summary>
    public long Offset { get; }
    /// <summary>
    /// Timestamp of message write
    /// </summary>
    public DateTime UtcTimestamp { get; }
    /// <summary>
    /// Details about error (If any)
    /// </summary>
    public Exception Error { get; }
}
