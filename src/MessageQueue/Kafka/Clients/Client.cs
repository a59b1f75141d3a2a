/*
 * Base class for Kafka clients that turns shared client settings into a Confluent client
 * configuration and holds the logger its subclasses write to. FillInConfig starts from plaintext
 * and raises the security protocol step by step: a CA certificate selects SSL, then SASL
 * credentials pick SaslSsl or SaslPlaintext from that earlier choice, so the certificate check has
 * to run before the SASL check. Disposal follows the standard pattern, and subclasses override
 * Dispose(bool) to release their own resources before calling the base.
 */
using Confluent.Kafka;
using Serilog;

namespace Weltetor.Wildcat.Shared.MessageQueue.Kafka.Clients;

public abstract class Client : IDisposable
{
    private readonly ILogger _logger;
    private bool disposedValue;

    protected Client(ILogger logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Subclasses read the logger through this virtual property, so an override can swap it without
    /// touching the stored field.
    /// </summary>
    protected virtual ILogger Logger => _logger;

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Mutates and returns the same config object, so the caller can keep using its own reference
    /// or the return value. Setting properties here overwrites any raw entry for the same key that
    /// the config already held.
    /// </summary>
    protected T FillInConfig<T>(T config, IKafkaClientSettings kafkaClientSettings) where T : ClientConfig
    {
        // Each configured server is joined into one comma-separated string, so two hosts become
        // "host1:9092,host2:9092".
        config.BootstrapServers = string.Join(",", kafkaClientSettings.BootstrapServers);
        // Plaintext is forced first and only the checks below can raise it, so a security protocol
        // given elsewhere in the config never survives this call.
        config.SecurityProtocol = SecurityProtocol.Plaintext;
        if (!string.IsNullOrEmpty(kafkaClientSettings.ClientId))
        {
            config.ClientId = kafkaClientSettings.ClientId;
        }

        if (!string.IsNullOrEmpty(kafkaClientSettings.SslCertificate))
        {
            config.SslCaLocation = kafkaClientSettings.SslCertificate;
            config.SecurityProtocol = SecurityProtocol.Ssl;
            config.SslEndpointIdentificationAlgorithm = kafkaClientSettings.SslEndpointIdentificationAlgorithm;
        }

        if (!string.IsNullOrEmpty(kafkaClientSettings.SaslUsername))
        {
            config.SaslUsername = kafkaClientSettings.SaslUsername;
            config.SaslPassword = kafkaClientSettings.SaslPassword;
            config.SaslMechanism = kafkaClientSettings.SaslMechanism;
            // Combines with the certificate step: certificate plus username gives SaslSsl,
            // username alone gives SaslPlaintext.
            if (config.SecurityProtocol == SecurityProtocol.Ssl)
            {
                config.SecurityProtocol = SecurityProtocol.SaslSsl;
            }
            else
            {
                config.SecurityProtocol = SecurityProtocol.SaslPlaintext;
            }
        }

        // A null, zero or negative timeout leaves the library defaults in place. A 30 s timeout
        // sets both values to 30000 ms. Convert.ToInt32 throws OverflowException past int.MaxValue
        // milliseconds.
        if (kafkaClientSettings.Timeout.HasValue && kafkaClientSettings.Timeout.Value > TimeSpan.Zero)
        {
            config.ApiVersionRequestTimeoutMs = Convert.ToInt32(kafkaClientSettings.Timeout.Value.TotalMilliseconds);
            config.SocketTimeoutMs = Convert.ToInt32(kafkaClientSettings.Timeout.Value.TotalMilliseconds);
        }

        if (kafkaClientSettings.MessageMaxBytes.HasValue)
        {
            config.MessageMaxBytes = kafkaClientSettings.MessageMaxBytes;
        }

        return config;
    }

    protected virtual void Dispose(bool disposing)
    {
        // The flag makes every call after the first a no-op in this base class.
        if (!disposedValue)
        {
            // We don't have either managed or unmanaged so we don't need Dispose.
            disposedValue = true;
        }
    }
}
