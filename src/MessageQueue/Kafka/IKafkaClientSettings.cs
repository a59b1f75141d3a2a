/*
 * Kafka client settings expressed in Confluent.Kafka types: bootstrap servers, group id, SSL and
 * SASL options, client id, partitioner, timeouts, commit and offset-reset behaviour, retries,
 * acks, message size, and producer and consumer queue sizes.
 */
using Confluent.Kafka;

namespace Weltetor.Wildcat.Shared.MessageQueue.Kafka;

public interface IKafkaClientSettings
{
    IEnumerable<string> BootstrapServers { get; }
    string GroupId { get; }
    string? SslCertificate { get; }
    SslEndpointIdentificationAlgorithm? SslEndpointIdentificationAlgorithm { get; }
    string? SaslUsername { get; }
    string? SaslPassword { get; }
    SaslMechanism? SaslMechanism { get; }
    string? ClientId { get; }
    Partitioner? Partitioner { get; }
    bool EnablePartitionEof { get; }
    TimeSpan? Timeout { get; }
    int MaxConsumerBlockMs { get; }
    bool EnableAutoCommit { get; }
    AutoOffsetReset? AutoOffsetReset { get; }
    int? MessageSendMaxRetries { get; }
    Acks? Acknowledgements { get; }
    int? MessageMaxBytes { get; }
    /// <summary>
    /// Free-form key and value configuration entries, held alongside the typed settings.
    /// </summary>
    IDictionary<string, string> Configs { get; }
    int MaxProducerQueue { get; }
    int MaxConsumerQueue { get; }
}
