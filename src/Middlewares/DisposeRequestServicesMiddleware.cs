/*
 * Disposes the per-request context cache once the rest of the pipeline has returned.
 */
using Weltetor.Wildcat.Shared.Cache.Services.ContextCache;
using Microsoft.AspNetCore.Http;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Middlewares;

public class DisposeRequestServicesMiddleware
{
    private readonly RequestDelegate _next;

    public DisposeRequestServicesMiddleware(RequestDelegate next)
    {
        _next = next;
    }

    /// <summary>
    /// The cache is resolved for each call from the request's services and not held in a field.
    /// </summary>
    public async Task Invoke(HttpContext context, IContextCache contextCache)
    {
        await _next(context);
        // Disposal happens only after _next completes. If downstream code throws, this line is not
        // reached.
        contextCache.Dispose();
    }
}
