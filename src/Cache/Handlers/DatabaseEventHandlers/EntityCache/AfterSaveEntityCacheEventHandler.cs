/*
 * Clears the cache entries of saved entities. For each changed entity whose runtime type has key
 * fetchers in the matrix service, every key the fetchers stream becomes one cache key per type the
 * cache matrix lists for that entity type. The keys are gathered in a set and deleted in one call.
 * The number deleted goes back to HandleWithLogging, which times and logs the run.
 */
using Weltetor.Wildcat.Shared.Cache.Services;
using Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;
using Weltetor.Wildcat.Shared.Events.DatabaseEvents;
using Serilog;
using Serilog.Events;

namespace Weltetor.Wildcat.Shared.Cache.Handlers.DatabaseEventHandlers.EntityCache;

/// <summary>
/// When an entity is saved, deletes its own cache entries: each key that the registered
/// <see cref="ICacheKeyFetcher"/>s of its type give becomes a cache key for every type cached for that
/// entity type, and all of them are deleted in one call.
/// </summary>
public class AfterSaveEntityCacheEventHandler : BaseCacheInvalidateEventHandler, IAfterSaveChangesEvent
{
    private readonly ICacheDatabase _cacheDatabase;
    private readonly ICacheKeyService _cacheKeyService;
    private readonly ICacheMatrixService _cacheMatrixService;

    public AfterSaveEntityCacheEventHandler(ICacheDatabase cacheDatabase, ICacheKeyService cacheKeyService,
        ICacheMatrixService cacheMatrixService, ILogger logger)
        : base(logger, "Entity")
    {
        _cacheDatabase = cacheDatabase;
        _cacheKeyService = cacheKeyService;
        _cacheMatrixService = cacheMatrixService;
    }

    public Task<EventResult> HandleAsync(IReadOnlyCollection<IEntityChange> affectedEntities, CancellationToken cancellationToken)
    {
        return HandleWithLogging(affectedEntities.Count, async () =>
        {
            // A set, so a key reached through several entities or fetchers is sent to the database
            // only once.
            var keys = new HashSet<string>();
            foreach (var change in affectedEntities)
            {
                var entityType = change.Entity.GetType();
                if (!_cacheMatrixService.KeyFetcherMatrix.TryGetValue(entityType, out var keyFetchers))
                {
                    continue;
                }

                foreach (var keyFetcher in keyFetchers)
                {
                    await foreach (var key in keyFetcher.GetKeysForType(change.Entity, cancellationToken)
                                       .WithCancellation(cancellationToken))
                    {
                        // Example: a fetcher yielding two keys for an entity type cached as three
                        // types adds up to six keys; a type absent from the cache matrix gives no
                        // tasks and adds none.
                        keys.UnionWith(await Task.WhenAll(GetTypes(_cacheMatrixService.CacheMatrix, entityType)
                            .Select(type => _cacheKeyService.GenerateKeyAsync(key, type, cancellationToken))));
                    }
                }
            }

            // With nothing to delete, the database is not called, and returning 0 makes the base
            // class skip its success log.
            if (keys.Count == 0)
            {
                return 0;
            }

            var deletedCount = await _cacheDatabase.DeleteByKeys(keys.ToArray(), false, true, cancellationToken);
            if (Logger.IsEnabled(LogEventLevel.Verbose))
            {
                Logger.Verbose("Cleared entity cache keys: {CacheKeys}", string.Join(",\n", keys));
            }

            return deletedCount;
        });
    }
}
