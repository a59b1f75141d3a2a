/*
 * Times the rest of the pipeline, then decides whether the request gets a log entry. Flagged or
 * long-running requests never do. Fast successful ones do only when they are not flagged and the
 * sample picks them. All others always do. A chosen request has both bodies read, is marked
 * RequestLogged in Items and is written as one entry. An exception from the pipeline passes
 * through uncaught, so nothing is logged for it here.
 */
using System.Diagnostics;
using Weltetor.Wildcat.Shared.Middlewares.Constants;
using Weltetor.Wildcat.Shared.Middlewares.Extensions;
using Weltetor.Wildcat.Shared.Middlewares.Helpers;
using Weltetor.Wildcat.Shared.Middlewares.Interfaces;
using Weltetor.Wildcat.Shared.Telemetry;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Serilog;
using Serilog.Events;

namespace Weltetor.Wildcat.Shared.Middlewares;

/// <summary>
/// Logs each request with its request and response bodies. Failed and slow requests are always
/// logged; successful ones are sampled by <see cref="RequestSamplingConfig"/>. The response body is
/// readable only when <see cref="ResponseRewindMiddleware"/> runs before this middleware.
/// </summary>
public class RequestMonitoringMiddleware
{
    private readonly RequestDelegate _next;
    private readonly ILogger _logger;
    private readonly RequestSamplingOptions _sampling;
    private readonly IMiddlewareExceptionHandler _middlewareExceptionHandler;

    public RequestMonitoringMiddleware(RequestDelegate next, ILogger logger, IConfiguration configuration, IMiddlewareExceptionHandler middlewareExceptionHandler = null)
    {
        _next = next;
        _logger = logger.ForContext<RequestMonitoringMiddleware>();
        _sampling = RequestSamplingConfig.Resolve(configuration);
        _middlewareExceptionHandler = middlewareExceptionHandler;
    }

    public async Task Invoke(HttpContext context)
    {
        // Buffering lets the body be read again after the endpoint consumed it.
        context.Request.EnableBuffering();
        var started = Stopwatch.GetTimestamp();

        await _next(context);

        var elapsedMs = (long)Stopwatch.GetElapsedTime(started).TotalMilliseconds;
        var statusCode = context.Response.StatusCode;
        if (context.Items.ContainsKey(HttpContextItems.SkipRequestMonitoring) || LongRunningRequest.IsLongRunning(context, statusCode))
            return;

        var success = statusCode < 400;
        // A successful request faster than the threshold is dropped when it is flagged or the draw
        // misses. With SuccessSampleRate 0.1, NextDouble in [0,1) is at least 0.1 about 90% of the
        // time. A rate of 0 drops all such requests, and 1 keeps them all.
        if (success && elapsedMs < _sampling.SlowRequestThresholdMilliseconds &&
            (context.Items.ContainsKey(HttpContextItems.SkipRequestForSuccessMonitoring) || Random.Shared.NextDouble() >= _sampling.SuccessSampleRate))
            return;

        var requestBody = await context.GetRequestBodyAsync(_middlewareExceptionHandler);
        var responseBody = await context.GetResponseBodyAsync();
        context.Items[HttpContextItems.RequestLogged] = true;

        // A status below 400 logs at Information; any other logs at Warning.
        _logger.Write(success ? LogEventLevel.Information : LogEventLevel.Warning,
            "HTTP {Method} {Path}{QueryString} responded {StatusCode} in {ElapsedMs} ms. Request: {RequestBody} Response: {ResponseBody}",
            context.Request.Method, context.Request.Path.Value, context.GetRequestQueryString(), statusCode, elapsedMs, requestBody, responseBody);
    }
}
