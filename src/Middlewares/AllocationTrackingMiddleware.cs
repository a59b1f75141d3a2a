using Weltetor.Wildcat.Shared.ConfigurationOptions;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Options;
using Serilog;

namespace Weltetor.Wildcat.Shared.Middlewares;

public sealed class AllocationTrackingMiddleware
{
    private readonly RequestDelegate _next;
    private readonly IOptionsMonitor<AllocationTrackingOptions> _optionsMonitor;
    private readonly ILogger _logger;

    public AllocationTrackingMiddleware(RequestDelegate next, IOptionsMonitor<AllocationTrackingOptions> optionsMonitor, ILogger logger)
    {
        _next = next;
        _optionsMonitor = optionsMonitor;
        _logger = logger.ForContext<AllocationTrackingMiddleware>();
    }

    public async Task InvokeAsync(HttpContext context)
    {
        // Read once per request so a config reload mid-request cannot mix old and new settings.
        var options = _optionsMonitor.CurrentValue;

        if (!options.Enabled)
        {
            // Config-driven kill switch: near-zero overhead, just forward the request.
            await _next(context);
            return;
        }

        // Thread id is captured next to the counter so a thread switch can be detected afterwards.
        var threadBefore = Environment.CurrentManagedThreadId;
        var allocBefore = GC.GetAllocatedBytesForCurrentThread();

        // GetAllocatedBytesForCurrentThread is per-managed-thread. If the request ends up on
        // another thread, that thread's counter differs, so a naive "after - before" is
        // unreliable and may turn negative. Such deltas are logged at debug level instead of
        // being treated as a real measurement.
        await _next(context);

        var allocAfter = GC.GetAllocatedBytesForCurrentThread();
        var threadAfter = Environment.CurrentManagedThreadId;

        // Example: 1,200,000 bytes before and 1,450,000 after gives 250,000 bytes.
        var allocated = allocAfter - allocBefore;

        if (threadBefore != threadAfter || allocated < 0)
        {
            _logger.Debug(
                "Allocation tracking (thread changed {ThreadBefore} to {ThreadAfter}, unreliable) — {Method} {Path} reported {AllocatedBytes:N0} bytes", threadBefore,
                threadAfter,
                context.Request.Method,
                context.Request.Path.Value,
                allocated);
        }
        else if (allocated >= options.ThresholdBytes)
            _logger.Information("Allocation tracking — {Method} {Path} allocated {AllocatedBytes:N0} bytes", context.Request.Method, context.Request.Path.Value, allocated);

        // Headers cannot change once the response has started, so streamed responses get no
        // header. The raw delta is written even when the reading was flagged unreliable.
        if (options.IncludeResponseHeader && !context.Response.HasStarted)
            context.Response.Headers["X-Allocation-Bytes"] = allocated.ToString();
    }
}
