/*
 * Starts a consumer span for processing one queued message. The span's parent is the trace context
 * taken from the message headers, and it carries messaging tags plus the correlation ID. The
 * caller owns the returned activity, and null means no span was started.
 */
using System.Diagnostics;
using Weltetor.Wildcat.Shared.MessageQueue;

namespace Weltetor.Wildcat.Shared.Telemetry.Messaging;

/// <summary>
/// Spec-aligned Kafka consumer spans (<c>messaging.system</c> /
/// <c>messaging.destination.name</c>) parented on the trace context carried in the message headers.
/// </summary>
public static class MessagingTelemetry
{
    private const string KafkaSystemName = "kafka";

    public static Activity StartConsumerActivity(IEnvelope envelope, System.Guid correlationId)
    {
        // A missing envelope or a source with no listeners returns early, before any headers are
        // read.
        if (envelope == null || !WildcatTelemetry.Source.HasListeners())
        {
            return null;
        }

        var propagation = TraceContextPropagation.Extract(envelope.GetPayload()?.Headers);

        // The span name is the topic plus " process", so topic "orders" gives "orders process".
        var activity = WildcatTelemetry.Source.StartActivity(
            envelope.Topic + " process",
            ActivityKind.Consumer,
            propagation.ActivityContext);

        if (activity == null)
        {
            return null;
        }

        activity.SetTag("weltetor.workload", KafkaSystemName);
        activity.SetTag("messaging.system", KafkaSystemName);
        activity.SetTag("messaging.operation", "process");
        activity.SetTag("messaging.destination.name", envelope.Topic);
        activity.SetTag("messaging.kafka.partition", envelope.Partition);
        activity.SetTag("messaging.weltetor.event_type", envelope.TypeName);
        activity.SetTag("weltetor.correlation_id", correlationId.ToString());

        return activity;
    }
}
