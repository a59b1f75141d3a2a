namespace Weltetor.Wildcat.Shared.MessageQueue.Kafka;

/// <summary>
/// Contains information about single consumer group
/// </summary>
public interface IGroupData
{
    /// <summary>
    /// Group name
    /// </summary>
    public string Group { get; }
    /// <summary>
    /// Broker-originated consumer group state
    /// </summary>
    public int State { get; }
    /// <summary>
    /// Shows if group is simple
    /// </summary>
    public bool IsSimple { get; }
    /// <summary>
    /// Type of protocol ("consumer" for example)
    /// </summary>
    public int Type { get; }
}
