using System.Diagnostics;
using Weltetor.Wildcat.Shared.Events.DatabaseEvents;
using Weltetor.Wildcat.Shared.Telemetry;
using Serilog;
using Serilog.Events;

namespace Weltetor.Wildcat.Shared.Cache.Handlers.DatabaseEventHandlers.EntityCache;

/// <summary>
/// The request-cache base handler with the cache type named by the subclass (the label of the
/// invalidation activity, histogram and logs).
/// </summary>
public abstract class BaseCacheInvalidateEventHandler
{
    private readonly string _cacheType;

    protected BaseCacheInvalidateEventHandler(ILogger logger, string cacheType)
    {
        Logger = logger;
        _cacheType = cacheType;
    }

    protected ILogger Logger { get; }

    public async Task<EventResult> HandleWithLogging(int entityCount, Func<Task<long>> handler)
    {
        var start = Stopwatch.GetTimestamp();
        using var activity = WildcatTelemetry.Source.StartActivity("Cache.Invalidate");
        activity?.SetTag("cache.type", _cacheType);
        activity?.SetTag("cache.invalidate.models", entityCount);

        if (Logger.IsEnabled(LogEventLevel.Verbose))
        {
            Logger.Verbose("Invalidating {CacheType} cache from {EntityCount} entities.", _cacheType, entityCount);
        }

        var deletedCount = await handler();
        var totalMilliseconds = CacheTelemetry.RecordInvalidation(_cacheType, start);

        activity?.SetTag("cache.invalidate.entries", deletedCount);
        if (deletedCount > 0 && Logger.IsEnabled(LogEventLevel.Verbose))
        {
            Logger.Verbose(
                "{CacheType} cache invalidated {EntriesCount} entries from {EntityCount} entities successfully in {TotalMilliseconds}ms.",
                _cacheType, deletedCount, entityCount, totalMilliseconds);
        }

        return new EventResult();
    }

    /// <summary>
    /// The types a matrix of <see cref="Services.ICacheMatrixService"/> maps the given type to; none when
    /// the type is not in the matrix.
    /// </summary>
    protected static IEnumerable<Type> GetTypes(IReadOnlyDictionary<Type, HashSet<Type>> matrix, Type type) =>
        matrix.TryGetValue(type, out var types) ? types : [];
}
