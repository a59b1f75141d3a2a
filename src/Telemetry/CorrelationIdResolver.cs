using CorrelationId.Abstractions;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Primitives;

namespace Weltetor.Wildcat.Shared.Telemetry;

/// <summary>
/// Resolves the Wildcat application correlation ID for the current request. Prefers the
/// response header, then the request header, then the correlation context, so no ID is
/// generated just to be attached to the exported span. Returns null where no correlation
/// context is registered.
/// </summary>
public static class CorrelationIdResolver
{
    public const string HeaderName = "X-Correlation-Id";

    /// <summary>
    /// Either argument may be null; each lookup step is skipped when its source is missing.
    /// </summary>
    public static string Resolve(HttpContext context, HttpResponse response)
    {
        if (response != null && response.Headers.TryGetValue(HeaderName, out var responseHeaderValues)
            && !StringValues.IsNullOrEmpty(responseHeaderValues))
        {
            // Only the first value is used when the header appears more than once.
            return responseHeaderValues[0];
        }

        if (context?.Request != null && context.Request.Headers.TryGetValue(HeaderName, out var requestHeaderValues)
            && !StringValues.IsNullOrEmpty(requestHeaderValues))
        {
            return requestHeaderValues[0];
        }

        if (context == null)
        {
            return null;
        }

        // Null before the container is attached to the request, so the correlation accessor lookup
        // is skipped instead of throwing.
        var services = context.RequestServices;
        if (services == null)
        {
            return null;
        }

        // Null when no accessor is registered or no correlation context exists yet.
        return services.GetService<ICorrelationContextAccessor>()?.CorrelationContext?.CorrelationId;
    }
}
