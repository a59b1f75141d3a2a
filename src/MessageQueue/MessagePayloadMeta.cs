/*
 * Describes where a message came from: topic, partition, an optional consumer session and a
 * timestamp, plus an opaque object kept out of JSON.
 */
using Weltetor.Wildcat.Shared.BackgroundWorkers.Attributes;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.MessageQueue;

public class MessagePayloadMeta
{
    [JsonConstructor]
    public MessagePayloadMeta(string topic, int partition, DateTime timestamp, Guid? consumerSessionId)
    {
        Topic = topic;
        Partition = partition;
        // Metadata is excluded from JSON, so a deserialized instance never carries it.
        Metadata = null;
        Timestamp = timestamp;
        ConsumerSessionId = consumerSessionId;
    }

    /// <summary>
    /// Uses partition -1 and no session, with the local time of creation.
    /// </summary>
    public MessagePayloadMeta(string topic)
        : this(topic, -1, DateTime.Now, null)
    {
    }

    public MessagePayloadMeta(string topic, int partition, Guid consumerSessionId, object? metaData)
    {
        Topic = topic;
        Partition = partition;
        Metadata = metaData;
        // Records when this object was created, in local time, not the time of the message itself.
        Timestamp = DateTime.Now;
        ConsumerSessionId = consumerSessionId;
    }

    public DateTime Timestamp { get; }

    public string Topic { get; }

    public int Partition { get; }

    [JsonIgnore]
    [BackgroundWorkerJsonIgnore]
    public object? Metadata { get; }

    public Guid? ConsumerSessionId { get; }
}
