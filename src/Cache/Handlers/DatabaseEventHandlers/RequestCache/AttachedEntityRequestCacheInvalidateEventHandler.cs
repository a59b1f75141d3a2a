using Weltetor.Wildcat.Shared.Cache.Services;
using Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;
using Weltetor.Wildcat.Shared.Events.DatabaseEvents;
using Serilog;

namespace Weltetor.Wildcat.Shared.Cache.Handlers.DatabaseEventHandlers.RequestCache;

/// <summary>
/// Handles database events to invalidate cache, entries by clearing all request cache from related entities.
/// </summary>
public class AttachedEntityRequestCacheInvalidateEventHandler : BaseCacheInvalidateEventHandler,
    IAfterSaveChangesEvent
{
    private readonly ICacheDatabase _cacheDatabase;
    private readonly ICacheTypeService _cacheTypeService;

    public AttachedEntityRequestCacheInvalidateEventHandler(ICacheDatabase cacheDatabase,
        ICacheTypeService cacheTypeService, ILogger logger)
        : base(logger)
    {
        _cacheDatabase = cacheDatabase;
        _cacheTypeService = cacheTypeService;
    }

    public async Task<EventResult> HandleAsync(IReadOnlyCollection<IEntityChange> affectedEntities,
        CancellationToken cancellationToken)
    {
        return await HandleWithLogging(affectedEntities.Count, async () =>
        {
            // Attached types are matched to changed entities by exact runtime type. A subclass or
            // proxy type does not match a registered base type. Each matching change adds one
            // request type, so repeats are possible.
            var attachedEntityTypes = _cacheTypeService
                .GetAttachedEntityTypes()
                .Select(t => new { EntityType = t.EntityType, RequestType = t.RequestType })
                .Join(
                    affectedEntities,
                    attached => attached.EntityType,
                    entity => entity.Entity.GetType(),
                    (attached, entity) => attached.RequestType)
                .ToList();

            var deletedCount = 0;
            if (attachedEntityTypes.Any())
            {
                // Each request type clears its own key prefix concurrently, so the per-type counts
                // are summed atomically.
                await Task.WhenAll(attachedEntityTypes.Select(async item =>
                {
                    // The trailing colon limits the pattern to this request type's entries, so a
                    // type whose full name merely starts with this one is not cleared; the star
                    // matches every request of that type.
                    var pattern = $"RequestCache:Request:{item.FullName}:*";
                    var deleted = await _cacheDatabase.DeleteByPattern(pattern, true, cancellationToken);
                    // The deleted count is narrowed to int before being added to the shared total.
                    Interlocked.Add(ref deletedCount, (int)deleted);
                }));
            }

            return deletedCount;
        });
    }
}
