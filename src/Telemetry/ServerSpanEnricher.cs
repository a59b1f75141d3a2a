using System.Diagnostics;
using Microsoft.AspNetCore.Http;

namespace Weltetor.Wildcat.Shared.Telemetry;

/// <summary>
/// Request-time enrichment for server spans: correlation, force-log, workload and logged tags.
/// </summary>
public static class ServerSpanEnricher
{
    public static void Enrich(Activity activity, HttpResponse response)
    {
        if (activity == null || response == null)
        {
            return;
        }

        // Enrichment needs the request, so a response detached from its context adds no tags.
        var context = response.HttpContext;
        if (context == null)
        {
            return;
        }

        // Resolving prefers existing headers, so enrichment does not create a new ID.
        var correlationId = CorrelationIdResolver.Resolve(context, response);
        if (!string.IsNullOrEmpty(correlationId))
        {
            activity.SetTag("weltetor.correlation_id", correlationId);
        }

        // Only the presence of the header is checked; its value is ignored.
        if (context.Request?.Headers.ContainsKey("X-Weltetor-Force-Log") == true)
        {
            activity.SetTag("weltetor.force_log", true);
        }

        // Root HTTP spans always carry the request workload tag.
        activity.SetTag("weltetor.workload", "request");

        if (IsLogged(context))
        {
            activity.SetTag("weltetor.logged", true);
        }
    }

    /// <summary>
    /// True when the request context is flagged as logged, used to mark the exported span as logged.
    /// </summary>
    public static bool IsLogged(HttpContext context)
    {
        // Only a boxed true counts; a missing item or any other type means not logged.
        return context?.Items != null
            && context.Items.TryGetValue("RequestLogged", out var value)
            && value is bool logged
            && logged;
    }
}
