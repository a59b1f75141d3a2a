using System.Diagnostics;
using OpenTelemetry;
using OpenTelemetry.Context.Propagation;

namespace Weltetor.Wildcat.Shared.Telemetry.Messaging;

/// <summary>
/// Encodes the standard W3C trace context (<c>traceparent</c>/<c>tracestate</c>) into the string
/// dictionaries that the Wildcat broker messages carry, and decodes it again on the other side.
/// </summary>
/// <remarks>
/// Trace context is propagated using the standard W3C headers, so the receiving side can continue
/// the trace with the publishing span as its parent.
/// </remarks>
public static class TraceContextPropagation
{
    /// <summary>The standard W3C header carrying the trace id, span id and sampling flags.</summary>
    public const string TraceParentHeaderName = "traceparent";

    /// <summary>The standard W3C header carrying vendor-specific trace state.</summary>
    public const string TraceStateHeaderName = "tracestate";

    /// <summary>
    /// Combines the standard W3C propagator with the baggage propagator.
    /// </summary>
    private static readonly TextMapPropagator _propagator = new CompositeTextMapPropagator(
        new TextMapPropagator[]
        {
            new TraceContextPropagator(),
            new BaggagePropagator()
        });

    /// <summary>
    /// Injects the W3C trace context from <paramref name="activity"/> into the message headers so
    /// that the receiving side can continue the trace as a child of the publishing span.
    /// </summary>
    /// <param name="headers">The message header dictionary to write the trace headers into; ignored when <c>null</c>.</param>
    /// <param name="activity">The activity whose context should be propagated; ignored when <c>null</c>.</param>
    public static void Inject(IDictionary<string, string> headers, Activity activity)
    {
        if (headers == null || activity == null)
        {
            return;
        }

        // Baggage.Current is the ambient baggage, not the activity's own, so baggage set on the
        // calling context travels alongside the span context.
        PropagationContext propagationContext = new PropagationContext(activity.Context, Baggage.Current);
        // The carrier is written through its indexer, so an existing traceparent, tracestate or
        // baggage entry is overwritten rather than causing a duplicate-key exception.
        _propagator.Inject(propagationContext, headers, static (carrier, key, value) => carrier[key] = value);
    }

    /// <summary>
    /// Extracts the W3C trace context carried by the message headers so it can be used as the explicit
    /// parent of a consumer span.
    /// </summary>
    /// <param name="headers">The headers received with the message; an empty context is returned when <c>null</c> or empty.</param>
    /// <returns>The propagation context, whose <c>ActivityContext</c> may be the zero value when no trace context was carried.</returns>
    public static PropagationContext Extract(IDictionary<string, string> headers)
    {
        if (headers == null || headers.Count == 0)
        {
            // Returning default here avoids running the propagator over an empty carrier; the
            // result matches what extraction of absent headers would give.
            return default;
        }

        // Passing the default context as the starting point means a message without valid headers
        // yields a zero ActivityContext, which callers must treat as "no parent".
        return _propagator.Extract(default, headers, GetHeaderValues);
    }

    /// <summary>
    /// Reads the values of a header, matching the name exactly first and case-insensitively second.
    /// </summary>
    /// <param name="headers">The headers received with the message.</param>
    /// <param name="name">The header name to look up.</param>
    /// <returns>The header value, or <c>null</c> when the header is absent.</returns>
    private static IEnumerable<string> GetHeaderValues(IDictionary<string, string> headers, string name)
    {
        // The exact lookup runs first because it uses the dictionary's own comparer and avoids the
        // linear scan on the common path.
        if (headers.TryGetValue(name, out string value))
        {
            return new[] { value };
        }

        // Fall back to a case-insensitive match in case an upstream producer normalised the
        // header casing before it reached the broker.
        foreach (KeyValuePair<string, string> header in headers)
        {
            // With several keys differing only in case, the first one enumerated wins, so the
            // choice depends on the dictionary's enumeration order.
            if (string.Equals(header.Key, name, StringComparison.OrdinalIgnoreCase))
            {
                return new[] { header.Value };
            }
        }

        // Returning null signals an absent header to the propagator, which then leaves that part
        // of the context empty.
        return null;
    }
}
