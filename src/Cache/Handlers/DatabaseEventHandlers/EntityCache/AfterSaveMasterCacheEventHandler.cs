using Weltetor.Wildcat.Shared.Cache.Services;
using Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Events.DatabaseEvents;
using Weltetor.Wildcat.Shared.Extensions;
using Serilog;

namespace Weltetor.Wildcat.Shared.Cache.Handlers.DatabaseEventHandlers.EntityCache;

/// <summary>
/// When an entity attached to a master-keyed cache is saved, gives each master key of the affected
/// primary types a new Guid in the <see cref="Constants.MasterCacheKeysKey"/> hash, so every key built
/// under the old "MK:{guid}:" prefix is no longer read.
/// </summary>
public class AfterSaveMasterCacheEventHandler : BaseCacheInvalidateEventHandler, IAfterSaveChangesEvent
{
    private readonly ICacheDatabase _cacheDatabase;
    private readonly ICacheMatrixService _cacheMatrixService;

    public AfterSaveMasterCacheEventHandler(ICacheDatabase cacheDatabase, ICacheMatrixService cacheMatrixService, ILogger logger)
        : base(logger, "Master")
    {
        _cacheDatabase = cacheDatabase;
        _cacheMatrixService = cacheMatrixService;
    }

    public Task<EventResult> HandleAsync(IReadOnlyCollection<IEntityChange> affectedEntities, CancellationToken cancellationToken)
    {
        return HandleWithLogging(affectedEntities.Count, async () =>
        {
            var masterKeys = affectedEntities
                .Select(change => change.Entity.GetType())
                .Distinct()
                .SelectMany(entityType => GetTypes(_cacheMatrixService.MasterCacheMatrix, entityType))
                .SelectMany(primaryType => GetTypes(_cacheMatrixService.CacheMatrix, primaryType))
                .Select(cachedType => cachedType.GetDatabaseAttributeByType(DatabaseType.Redis)?.MasterKey)
                .Where(masterKey => !string.IsNullOrEmpty(masterKey))
                .Distinct()
                .ToList();

            var masterCache = _cacheDatabase.GetHashSet(Constants.MasterCacheKeysKey);
            foreach (var masterKey in masterKeys)
            {
                await masterCache.GetString(masterKey!).GenerateGuidAsync(replaceIfExists: true);
            }

            return masterKeys.Count;
        });
    }
}
