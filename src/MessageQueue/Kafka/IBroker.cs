namespace Weltetor.Wildcat.Shared.MessageQueue.Kafka;

/// <summary>
/// Contains information about broker
/// </summary>
public interface IBroker
{
    /// <summary>
    /// Broker id (Used in some management commands)
    /// </summary>
    public  int BrokerId { get; }

    /// <summary>
    /// The broker's host name, or null if not known
    /// </summary>
    public string Host { get; }

    /// <summary>
    /// The Kafka protocol TCP port number, or -1 if not known
    /// </summary>
    public int Port { get; }
}
