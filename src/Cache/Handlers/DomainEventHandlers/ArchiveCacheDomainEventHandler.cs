/*
 * Handles an invalidate-cache domain event by collecting cache keys for every affected DTO and
 * deleting them in one batch. For each DTO, the key fetchers registered for the event's archive
 * type produce source keys. The key service turns each source key into one cache key per type that
 * GetTypes returns for that archive type. Keys from all DTOs are merged into one set before
 * deletion, and the deleted count goes to the base class's logging wrapper.
 */
using Weltetor.Wildcat.Shared.Cache.Handlers.DatabaseEventHandlers.EntityCache;
using Weltetor.Wildcat.Shared.Cache.Models;
using Weltetor.Wildcat.Shared.Cache.Services;
using Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;
using Weltetor.Wildcat.Shared.Events.DatabaseEvents;
using Weltetor.Wildcat.Shared.Events.DomainEventHandlers;
using Weltetor.Wildcat.Shared.Telemetry;
using Serilog;
using Serilog.Events;

namespace Weltetor.Wildcat.Shared.Cache.Handlers.DomainEventHandlers;

/// <summary>
/// Handles domain events to invalidate cache entries by clearing all cache from related entities.
/// </summary>
public class ArchiveCacheDomainEventHandler : BaseCacheInvalidateEventHandler,
    IDomainEventHandler<InvalidateCacheDomainEvent>
{
    private readonly ICacheDatabase _cacheDatabase;
    private readonly ICacheKeyService _cacheKeyService;
    private readonly ICacheMatrixService _cacheMatrixService;

    public ArchiveCacheDomainEventHandler(ICacheDatabase cacheDatabase, ICacheKeyService cacheKeyService,
        ILogger logger, ICacheMatrixService cacheMatrixService)
        : base(logger, "Archive")
    {
        _cacheDatabase = cacheDatabase;
        _cacheKeyService = cacheKeyService;
        _cacheMatrixService = cacheMatrixService;
    }

    public async Task Handle(InvalidateCacheDomainEvent domainEvent, CancellationToken cancellationToken)
    {
        await HandleWithLogging(domainEvent.AffectedDtos.Count, async () =>
        {
            long deletedCount = 0;
            // DTOs are processed concurrently, and each builds its own set, so no shared
            // collection is mutated across tasks.
            var affectedCacheKeys = await Task.WhenAll(domainEvent.AffectedDtos.Select(async dto =>
            {
                var cacheKeys = new HashSet<string>();
                // An archive type with no registered fetchers contributes an empty set for that
                // DTO.
                if (_cacheMatrixService.ArchiveKeyFetcherMatrix.TryGetValue(
                        domainEvent.ArchiveType, out var keyFetchers))
                {
                    foreach (var keyFetcher in keyFetchers)
                    {
                        await foreach (var key in keyFetcher
                                           .GetKeysForType(dto)
                                           .WithCancellation(cancellationToken))
                        {
                            // Keys for all types of one source key are generated concurrently, and
                            // the set keeps only one copy of any repeated key.
                            cacheKeys.UnionWith(await Task.WhenAll(
                                GetTypes(_cacheMatrixService.CacheMatrix, domainEvent.ArchiveType)
                                    .Select(type => _cacheKeyService.GenerateKeyAsync(key, type,
                                        cancellationToken))));
                        }
                    }
                }

                return cacheKeys;
            }));

            // Merging across DTOs means a key shared by several DTOs is sent for deletion once.
            // When no keys are found, the database is not called.
            var keys = new HashSet<string>(affectedCacheKeys.SelectMany(keys => keys));
            if (keys.Count > 0)
            {
                deletedCount += await _cacheDatabase.DeleteByKeys(keys.ToArray(), false, true, cancellationToken);

                if (Logger.IsEnabled(LogEventLevel.Verbose))
                {
                    Logger.Verbose("Cleared archive cache keys: {CacheKeys}", string.Join(",\n", keys));
                }
            }

            return deletedCount;
        });
    }
}
