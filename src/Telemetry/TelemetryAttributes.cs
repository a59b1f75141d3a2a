/*
 * String keys for telemetry attributes, and for workload values, kept in one place. Custom keys
 * use the weltetor prefix. Keys such as messaging.system, messaging.destination.name and
 * messaging.operation match OpenTelemetry messaging attribute names. Changing any value renames
 * the attribute that telemetry backends receive, so existing queries and dashboards that filter on
 * the old name stop matching.
 */
namespace Weltetor.Wildcat.Shared.Telemetry;

public static class TelemetryAttributes
{
    public const string CorrelationId              = "weltetor.correlation_id";
    public const string ForceLog                   = "weltetor.force_log";
    public const string Logged                     = "weltetor.logged";
    public const string Workload                   = "weltetor.workload";
    public const string TenantId                   = "weltetor.tenant_id";
    public const string HttpLongRunning            = "http.long_running";
    public const string MessagingSystem            = "messaging.system";
    public const string MessagingDestinationName   = "messaging.destination.name";
    public const string MessagingOperation         = "messaging.operation";
    public const string MessagingKafkaPartition    = "messaging.kafka.partition";
    public const string MessagingKafkaOffset       = "messaging.kafka.offset";
    /// <summary>
    /// The event type sits under the messaging.weltetor prefix rather than weltetor, which keeps it
    /// with the other messaging keys.
    /// </summary>
    public const string MessagingEventType         = "messaging.weltetor.event_type";
    public const string HangfireJobId              = "hangfire.job_id";
    public const string HangfireQueue              = "hangfire.queue";
    public const string HangfireJobName            = "hangfire.job_name";

    /// <summary>
    /// The warmup keys share the weltetor.warmup prefix.
    /// </summary>
    public const string WarmupStep                 = "weltetor.warmup.step";
    public const string WarmupOutcome              = "weltetor.warmup.outcome";
    public const string WarmupStatus               = "weltetor.warmup.status";

    /// <summary>
    /// Workload values are bare lowercase strings, not prefixed keys like the attribute names
    /// above.
    /// </summary>
    public static class Workloads
    {
        public const string Request           = "request";
        public const string BackgroundJob     = "background_job";
        public const string Kafka             = "kafka";
        public const string Warmup            = "warmup";
    }
}
