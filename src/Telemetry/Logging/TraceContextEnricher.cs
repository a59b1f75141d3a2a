using System.Diagnostics;
using Serilog.Core;
using Serilog.Events;

namespace Weltetor.Wildcat.Shared.Telemetry.Logging;

/// <summary>
/// Serilog enricher that stamps every log event with the current W3C trace and span identifiers so
/// that logs can be correlated with distributed traces.
/// </summary>
public class TraceContextEnricher : ILogEventEnricher
{
    /// <summary>The property name used for the enclosing activity's trace id.</summary>
    public const string TraceIdPropertyName = "TraceId";

    /// <summary>The property name used for the enclosing activity's span id.</summary>
    public const string SpanIdPropertyName = "SpanId";

    /// <inheritdoc />
    public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
    {
        if (logEvent == null || propertyFactory == null)
        {
            return;
        }

        Activity activity = Activity.Current;

        // Hierarchical ids have no W3C trace or span id, so nothing is stamped rather than
        // stamping misleading values.
        if (activity == null || activity.IdFormat != ActivityIdFormat.W3C)
        {
            return;
        }

        // AddPropertyIfAbsent keeps any TraceId or SpanId the caller already attached, so explicit
        // values win over the ambient activity.
        logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty(TraceIdPropertyName, activity.TraceId.ToHexString()));
        logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty(SpanIdPropertyName, activity.SpanId.ToHexString()));
    }
}
