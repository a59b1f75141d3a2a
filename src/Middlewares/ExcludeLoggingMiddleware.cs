/*
 * Lets a request turn off its own logging by sending an excludelogs header. A matching key pushes
 * an ExcludeLogs log property for the rest of the pipeline, a wrong key ends the request with 403,
 * and requests without the header pass straight through.
 */
using Weltetor.Wildcat.Shared.ConfigurationOptions;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Options;
using Serilog.Context;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Middlewares;

public class ExcludeLoggingMiddleware
{
    private readonly RequestDelegate _next;
    private readonly LoggingOptions _options;
    public ExcludeLoggingMiddleware(RequestDelegate next, IOptions<LoggingOptions> options)
    {
        _next = next;
        _options = options.Value;
    }

    public async Task Invoke(HttpContext context)
    {
        if (context.Request.Headers.ContainsKey("excludelogs"))
        {
            // The header value is compared with the configured key as a whole. A header sent twice
            // combines its values and so never matches.
            if (context.Request.Headers["excludelogs"] != _options.ExcludeLogsKey)
            {
                context.Response.StatusCode = 403;
                await context.Response.WriteAsync("Exclude logging key validation failed.");
                return;
            }

            // The property stays on the log context only until this using block ends, so it covers
            // every log written downstream.
            using (LogContext.PushProperty("ExcludeLogs", true))
            {
                await _next(context);
            }
        }
        else
            await _next(context);
    }
}
