/*
 * After changes are saved, deletes the request-cache entries keyed by the cache key of each
 * changed cacheable entity. Changed entities that have a non-empty key are paired, by exact
 * runtime type, with the request types the type service lists as attached to that entity type.
 * Each pair becomes one key, and all keys are deleted in a single batch call. The number removed
 * is returned through the base class's logging wrapper.
 */
using Weltetor.Wildcat.Shared.Cache.Services;
using Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;
using Weltetor.Wildcat.Shared.Cache.Services.Models;
using Weltetor.Wildcat.Shared.Events.DatabaseEvents;
using Serilog;

namespace Weltetor.Wildcat.Shared.Cache.Handlers.DatabaseEventHandlers.RequestCache;

/// <summary>
/// Handles database events to invalidate cache, entries by clearing all request cache from related entities.
/// </summary>
public class EntityKeyRequestCacheInvalidateEventHandler : BaseCacheInvalidateEventHandler,
    IAfterSaveChangesEvent
{
    private readonly ICacheDatabase _cacheDatabase;
    private readonly ICacheTypeService _cacheTypeService;

    public EntityKeyRequestCacheInvalidateEventHandler(ICacheDatabase cacheDatabase,
        ICacheTypeService cacheTypeService, ILogger logger)
        : base(logger)
    {
        _cacheDatabase = cacheDatabase;
        _cacheTypeService = cacheTypeService;
    }

    public async Task<EventResult> HandleAsync(IReadOnlyCollection<IEntityChange> affectedEntities,
        CancellationToken cancellationToken)
    {
        return await HandleWithLogging(affectedEntities.Count(), async () =>
        {
            // Check cache in memory from affected caches
            var cache = affectedEntities
                .Where(a => a.Entity is ICacheableEntity)
                .Select(a => new { EntityType = a.Entity.GetType(), CacheKey = ((ICacheableEntity)a.Entity).EntityCacheKey })
                .Where(a => !string.IsNullOrEmpty(a.CacheKey));

            // Get attached entities from service
            var attachedEntityTypes = _cacheTypeService
                .GetCacheKeyAttachedEntityTypes()
                .Select(t => new { EntityType = t.EntityType, RequestType = t.RequestType });

            // Check what requests depended on this cache key from memory
            var caches = cache.Join(attachedEntityTypes,
                cached => cached.EntityType,
                request => request.EntityType,
                (cached, request) => new { RequestType = request.RequestType, CacheKey = cached.CacheKey })
                .ToList();

            // Clear found related cache keys
            if (caches.Any())
            {
                var deletedCount = await _cacheDatabase.DeleteByKeys(caches
                    .Select(item => $"RequestCache:Key:{item.RequestType.FullName}:{item.CacheKey.SanitizeCacheKey()}")
                    .ToArray(), false, true, cancellationToken);
                return (int)deletedCount;
            }

            // No match means no database call and zero deleted.
            return 0;
        });
    }

}
