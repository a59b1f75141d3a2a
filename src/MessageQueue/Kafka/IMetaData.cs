namespace Weltetor.Wildcat.Shared.MessageQueue.Kafka;

/// <summary>
/// Contains brokers information
/// </summary>
public interface IMetaData
{
    /// <summary>
    /// Originating broker Id
    /// </summary>
    public int OriginalBrokerId { get; }
    /// <summary>
    /// Originating broker name
    /// </summary>
    public string OriginalBrokerName { get; }
    /// <summary>
    /// Collection of all brokers cluster.
    /// Use this information to detect partition removal due to rebalancing operation.
    /// </summary>
    public IReadOnlyCollection<IBroker> Brokers { get; }
    /// <summary>
    /// Collection of all topics 
    /// </summary>
    public IReadOnlyCollection<ITopic> Topics { get; }
}
