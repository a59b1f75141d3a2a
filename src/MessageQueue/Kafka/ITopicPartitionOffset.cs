namespace Weltetor.Wildcat.Shared.MessageQueue.Kafka;

/// <summary>
/// Represent assigned offset in data stream for message at the broker
/// </summary>
public interface ITopicPartitionOffset
{
    /// <summary>
    /// Topic name
    /// </summary>
    public string Topic { get; }
    /// <summary>
    /// Partition number
    /// </summary>
    public int Partition { get; }
    /// <summary>
    /// Offset position
    /// </summary>
    public long Offset { get; }
    /// <summary>
    /// Special offset (Beginning, End, Stored)
    /// </summary>
    public SpecialOffset SpecialOffset { get; }
}

/// <summary>
/// Enumeration of specials offsets
/// </summary>
public enum SpecialOffset
{
    /// <summary>
    /// None is zero, so an unset offset means no special offset; the members mirror
    /// AssignPositionType without Subscribe.
    /// </summary>
    None,
    Beginning,
    End,
    Stored
}
