using Weltetor.Wildcat.Shared.MessageQueue.Kafka;
using Weltetor.Wildcat.Shared.MessageQueue.Services;
using Confluent.Kafka;

namespace Weltetor.Wildcat.Shared.MessageQueue;

/// <summary>
/// Broker settings. The fixed-value properties cannot be overridden by configuration.
/// </summary>
public class KafkaClientSettings : IKafkaClientSettings, IMessageQueueSettings
{
    private string _topicPrefix;

    public IEnumerable<string> BootstrapServers { get; set; }

    public string GroupId { get; set; }

    public string SslCertificate { get; set; }

    public SslEndpointIdentificationAlgorithm? SslEndpointIdentificationAlgorithm { get; set; }

    public string SaslUsername { get; set; }

    public string SaslPassword { get; set; }

    public SaslMechanism? SaslMechanism { get; set; }

    public string ClientId { get; set; }

    public Partitioner? Partitioner { get; set; }

    public Guid ProducerId { get; set; }

    public string TopicPrefix
    {
        get => _topicPrefix;
        // Empty or null becomes the machine name plus "_", which keeps topics apart between
        // machines that share a broker. Unless it is assigned, the prefix stays null.
        set => _topicPrefix = string.IsNullOrEmpty(value) ? Environment.MachineName + "_" : value;
    }

    public bool EnablePartitionEof => true;

    public TimeSpan? Timeout => TimeSpan.FromMinutes(1);

    /// <summary>
    /// Offsets are not committed automatically after a read, so consumers must commit them.
    /// </summary>
    public bool EnableAutoCommit => false; //Stop automatically storing the offset of messages after they're read

    /// <summary>
    /// A negative value means the consumer never shuts down on repeated failures.
    /// </summary>
    public int MaxFailureRetries => -1; //If negative it means do not shut down

    public AutoOffsetReset? AutoOffsetReset => Confluent.Kafka.AutoOffsetReset.Earliest;

    public int? MessageSendMaxRetries => 3; //An event should be sent at least 3 times before dropping it

    /// <summary>
    /// Producers do not wait for a broker acknowledgement, so sends are not confirmed.
    /// </summary>
    public Acks? Acknowledgements => Acks.None; //Default value for Kafka is Acks.All

    public int? MessageMaxBytes { get; set; }

    public IDictionary<string, string> Configs { get; set; }

    public int MaxConsumerBlockMs { get; set; }

    public TopicSettings DefaultSettings { get; set; }
    
    public IDictionary<string, TopicSettings> TopicSettings { get; set; }

    /// <summary>Maximum number of queued produce requests.</summary>
    public int MaxProducerQueue { get; set; }

    /// <summary>Maximum number of concurrent producer sends running simultaneously.</summary>
    public int MaxConcurrentProducerWorkers { get; set; }

    /// <summary>
    /// Number of producer instances to pool.
    /// </summary>
    public int PooledProducers { get; set; }

    /// <summary>Maximum number of queued incoming messages.</summary>
    public int MaxConsumerQueue { get; set; }

    public bool GetIsEnabled()
    {
        // Messaging counts as enabled only when at least one server address is non-empty.
        return BootstrapServers?.Any(i => !string.IsNullOrEmpty(i)) ?? false;
    }

    /// <summary>
    /// Resolves how many parallel consumers to run for a connection serving
    /// <paramref name="topicNames"/>. Uses the highest MaxConsumerTasks among the default settings
    /// (10 when unset or 0) and the configured topics, clamped to [1, 100] as a safety net
    /// against absurd values.
    /// </summary>
    public int ResolveMaxConsumerTasks(IEnumerable<string> topicNames)
    {
        // The default is 10 when the default settings are missing or set to 0 or less.
        var configured = DefaultSettings?.MaxConsumerTasks is > 0 ? DefaultSettings.MaxConsumerTasks : 10;

        if (TopicSettings != null)
            foreach (var t in topicNames)
                if (TopicSettings.TryGetValue(t, out var ts) && ts.MaxConsumerTasks > 0)
                    configured = Math.Max(configured, ts.MaxConsumerTasks);

        // For example, default 0 and one topic at 250 gives 10, then 250, clamped to 100.
        return Math.Clamp(configured, 1, 100);
    }

    /// <summary>Returns true when the topic has PreserveOrder enabled.</summary>
    public bool IsOrderedTopic(string topic) =>
        TopicSettings != null &&
        TopicSettings.TryGetValue(topic, out var s) && s.PreserveOrder;

    /// <summary>
    /// volatile makes the ready flag set on one thread visible to readers on other threads.
    /// </summary>
    private volatile bool _isReady;

    public void SetIsReady() => _isReady = true;

    public bool GetIsReady() => _isReady;
}
