/*
 * Wraps a cache invalidation step with tracing, timing and verbose logging. Subclasses pass the
 * number of changed entities and a delegate that performs the deletion and returns how many cache
 * entries it removed.
 */
using System.Diagnostics;
using Weltetor.Wildcat.Shared.Events.DatabaseEvents;
using Weltetor.Wildcat.Shared.Telemetry;
using Serilog;
using Serilog.Events;

namespace Weltetor.Wildcat.Shared.Cache.Handlers.DatabaseEventHandlers.RequestCache;

public abstract class BaseCacheInvalidateEventHandler
{
    private const string CacheType = "Request";
    private readonly ILogger _logger;

    protected BaseCacheInvalidateEventHandler(ILogger logger)
    {
        _logger = logger;
    }

    public async Task<EventResult> HandleWithLogging(int entityCount, Func<Task<int>> handler)
    {
        // Taken before any work so that the time passed to RecordInvalidation covers the whole
        // delegate.
        var start = Stopwatch.GetTimestamp();
        // StartActivity yields null when nothing listens to the source, which is why the calls
        // below are null-conditional.
        var activity = WildcatTelemetry.Source.StartActivity("Cache.Invalidate");
        try
        {
            activity?.SetTag("cache.type", CacheType);
            activity?.SetTag("cache.invalidate.models", entityCount);

            if (_logger.IsEnabled(LogEventLevel.Verbose))
            {
                _logger.Verbose("Invalidating request cache from {EntityCount} entities.", entityCount);
            }

            // If the delegate throws, the exception propagates and no invalidation is recorded,
            // but the finally block still disposes the activity.
            var deletedCount = await handler();
            var totalMilliseconds = CacheTelemetry.RecordInvalidation(CacheType, start);

            activity?.SetTag("cache.invalidate.entries", deletedCount);
            if (deletedCount > 0 && _logger.IsEnabled(LogEventLevel.Verbose))
            {
                _logger.Verbose(
                    "Request cache invalidated {EntriesCount} entries from {EntityCount} entities successfully in {TotalMilliseconds}ms.",
                    deletedCount, entityCount, totalMilliseconds);
            }

            return new EventResult();
        }
        finally
        {
            activity?.Dispose();
        }
    }
}
