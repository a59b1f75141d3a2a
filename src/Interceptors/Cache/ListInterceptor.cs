/*
 * Castle DynamicProxy interceptor for list-returning methods marked with a cacheable attribute,
 * which answers from the change tracker (entity outputs only), then the cache database, then the
 * real method. Intercept checks the attribute's cached and output element types and dispatches
 * through dynamic to the generic InterceptMethod. On a cache miss the invocation is proceeded and
 * awaited, and the result is written back as a hash set field or as a DTO list. Entities are first
 * turned into DTOs through IDtoable. LogTimer is called with the source that answered.
 */
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.Attributes.Cache;
using Weltetor.Wildcat.Shared.Cache;
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.Models;
using Weltetor.Wildcat.Shared.Services.Cache;
using Weltetor.Wildcat.Shared.Services.Cache.CacheDatabase;
using Weltetor.Wildcat.Shared.Services.DataAccess.UoW;
using Weltetor.Wildcat.Shared.Utilities;
using Castle.DynamicProxy;
using Serilog;

namespace Weltetor.Wildcat.Shared.Interceptors.Cache;

public class ListInterceptor(
    ICacheDatabase cacheDatabase,
    ICacheKeyService cacheKeyService,
    IContextChangeTracker changeTracker,
    ILogger logger)
    : BaseInterceptor(logger, cacheDatabase), IInterceptor
{
    private readonly ICacheKeyService _cacheKeyService = cacheKeyService;
    private readonly IContextChangeTracker _changeTracker = changeTracker;

    public void Intercept(IInvocation invocation)
    {
        ExecuteWithErrorHandling(() =>
        {
            // Get the CancellationToken parameter
            var cancellationToken = CancellationToken.None;
            // The first CancellationToken among the arguments wins; with none,
            // CancellationToken.None is passed on.
            if (invocation.Arguments.FirstOrDefault(a => a is CancellationToken) is CancellationToken cancelToken)
            {
                cancellationToken = cancelToken;
            }

            // Get the method attributes
            var cacheAttribute = GetCacheMethodAttribute(invocation);

            // Get the output item
            var outputManagedType = cacheAttribute.OutputType.GenericTypeArguments[0];
            // OutputType must be generic, e.g. List<Order> gives Order, or GenericTypeArguments[0]
            // throws. The true flag lets a non-public parameterless constructor be used. The
            // instances serve as type probes and for dynamic dispatch.
            var outputItem = Activator.CreateInstance(outputManagedType, true);

            // Get the cached item
            var cachedManagedType = cacheAttribute.CachedType.GenericTypeArguments[0];
            var cachedItem = Activator.CreateInstance(cachedManagedType, true);

            // Validate the cached and output types
            if (outputItem as IEntity is not null && cachedItem as ICacheableDto is null)
            {
                throw new CacheException(
                    $"Cached type {cacheAttribute.CachedType.Name} must implement {nameof(ICacheableDto)} for an output list of {nameof(IEntity)} for {nameof(ListInterceptor)}");
            }

            if (cachedItem as ICacheableDto is null)
            {
                throw new CacheException(
                    $"Cached type {cacheAttribute.CachedType.Name} must implement {nameof(ICacheableDto)} for {nameof(ListInterceptor)}.");
            }

            // Get the DatabaseModelProperties
            var databaseModelProperties =
                cacheAttribute.CachedType.GenericTypeArguments[0].GetDatabaseAttributeByType(DatabaseType.Redis);
            // The Redis properties on the cached element type supply the time-to-live and version
            // used for every cache read and write.
            if (databaseModelProperties is null)
            {
                throw new CacheException(string.Format(
                    "Cached type {0} must have a {1} with {2} for {3}.", cachedItem.GetType().Name,
                    nameof(DatabaseModelPropertiesAttribute), nameof(DatabaseType.Redis), nameof(ListInterceptor)));
            }

            // Passing the instances as dynamic makes the runtime bind TCached and TOutput to their
            // actual element types, e.g. OrderDto and Order.
            return InterceptMethod(invocation, cachedItem as dynamic, outputItem as dynamic, cacheAttribute,
                databaseModelProperties, cancellationToken);
        }, invocation);
    }

    private async Task<List<TOutput>> InterceptMethod<TCached, TOutput>(IInvocation invocation, TCached cachedItem,
        TOutput outputItem, CacheableMethodAttribute cacheAttribute,
        DatabaseModelPropertiesAttribute databaseModelProperties,
        CancellationToken cancellationToken)
        where TCached : ICacheableDto
        where TOutput : class
    {
        // If output type is an entity, get the list from the change tracker (Unit Of Work)
        if (outputItem is IEntity)
        {
            // A null result from the change tracker falls through to the cache.
            var changeTrackerEntity = await GetListFromChangeTracker<TOutput>(invocation);
            if (changeTrackerEntity is not null)
            {
                LogTimer(invocation, SourceType.ChangeTracker);
                return changeTrackerEntity;
            }
        }

        // If not in change tracker, try to get it from the cache
        var proceedInfo = invocation.CaptureProceedInfo();
        // Proceed info is captured above before the first await, because after an await the
        // invocation can only be continued through that captured info. The key is built from the
        // attribute's Key, the call's arguments and the cached type.
        var cacheKey = await _cacheKeyService.GenerateKeyAsync(cacheAttribute.Key, invocation.Arguments,
            typeof(TCached), cancellationToken);
        var cachedItems = await GetListFromCache<TCached>(cacheKey, cacheAttribute, databaseModelProperties,
            cancellationToken);
        if (cachedItems is not null)
        {
            // If we have a cache item, return it
            List<TOutput>? outputItems;
            // For entities each cached DTO is passed to a TOutput constructor taking it. Each
            // rebuilt entity is then tracked so it counts as already saved.
            if (outputItem is IEntity)
            {
                // If ICacheable and IEntity are the SAME, create the instances back as IEntity
                outputItems = cachedItems.Select(ci => (TOutput)Activator.CreateInstance(typeof(TOutput), [ci])!).ToList();
                // Make sure to tell the change tracker that these items have been saved
                outputItems.ForEach(oi => _changeTracker.Track(oi));
            }
            else
            {
                // For non-entity outputs the cached list is returned as is. The cast goes through
                // object because List<TCached> has no direct conversion to List<TOutput>.
                outputItems = (object)cachedItems as List<TOutput>;
            }

            LogTimer(invocation, SourceType.Cache);
            return outputItems!;
        }

        // If we don't have an item in the cache, call the method asynchronously
        List<TOutput> returnValue;
        if (outputItem is IEntity)
        {
            returnValue = await GetListFromDatabase<TOutput>(proceedInfo, invocation);
            // First throws if TOutput does not implement IDtoable<>. The typed
            // List<IDtoable<TDto>> built below lets the dynamic call bind AddEntitiesToCache's
            // TDto.
            var dtoableType = typeof(TOutput).GetInterfaces()
                .First(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDtoable<>));
            var dtoableItems =
                (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(dtoableType))!;
            returnValue.ForEach(r => dtoableItems.Add(r));
            await AddEntitiesToCache(dtoableItems as dynamic, cacheKey, cacheAttribute, databaseModelProperties,
                cancellationToken);
        }
        else
        {
            returnValue = await GetListFromDatabase<TOutput>(proceedInfo, invocation);
            // Non-entity results are stored directly, using the same object cast as the read path.
            await AddToCache<TCached>((object)returnValue as List<TCached>, cacheKey, cacheAttribute, databaseModelProperties,
                cancellationToken);
        }

        LogTimer(invocation, SourceType.Database);
        return returnValue;
    }

    private async Task<List<TCached>?> GetListFromCache<TCached>(string cacheKey,
        CacheableMethodAttribute cacheAttribute, DatabaseModelPropertiesAttribute databaseModelProperties,
        CancellationToken cancellationToken)
        where TCached : ICacheableDto
    {
        // Try to get it from the cache
        List<TCached>? cachedItems = null;
        // In hash set mode the list lives under the DtoKey field and is read with the model's
        // version. Otherwise the whole key holds a DTO list.
        if (cacheAttribute.IsHashset)
        {
            var cacheHashSet = await CacheDatabase.HashSetAsync(cacheKey,
                databaseModelProperties.GetTimeToLive(), cancellationToken);
            cachedItems =
                (await cacheHashSet.GetDtoListAsync<TCached>(cacheAttribute.DtoKey,
                    databaseModelProperties.GetVersion(),
                    cancellationToken))?.ToList();
        }
        else
        {
            var cacheList = await CacheDatabase.DtoListAsync<TCached>(cacheKey,
                databaseModelProperties.GetTimeToLive(), cancellationToken);
            // An empty list counts as a miss, so cachedItems stays null and the method runs again.
            if (await cacheList.GetLengthAsync(cancellationToken) != 0)
            {
                var cachedValues = await cacheList.GetAllAsync(cancellationToken);
                cachedItems = cachedValues.ToList();
            }
        }

        return cachedItems;
    }

    private async Task<List<TOutput>> GetListFromDatabase<TOutput>(IInvocationProceedInfo proceed,
        IInvocation invocation)
    {
        // Proceed with the call since we didn't find what we wanted in the cache
        proceed.Invoke();
        // Proceed sets ReturnValue to the Task the real method returned. The cast requires the
        // method to return Task<List<TOutput>>.
        return await ((Task<List<TOutput>>)invocation.ReturnValue)!;
    }

    private async Task
        AddEntitiesToCache<TDto>(List<IDtoable<TDto>> dtoableItems, string cacheKey,
            CacheableMethodAttribute cacheAttribute, DatabaseModelPropertiesAttribute databaseModelProperties,
            CancellationToken cancellationToken)
        where TDto : Dto<TDto>, ICacheableDto
    {
        // Since what we're saving for the object is what the cache object is, we need to save it in the cache
        var cachedItems = dtoableItems.Select(oi => (ICacheableDto)oi.CreateDto()).ToList();
        // Each entity's CreateDto result is cast to ICacheableDto, so AddToCache is called with
        // TCached as ICacheableDto.
        await AddToCache(cachedItems, cacheKey, cacheAttribute, databaseModelProperties, cancellationToken);
    }

    private async Task AddToCache<TCached>(List<TCached>? itemsToCache, string cacheKey,
        CacheableMethodAttribute cacheAttribute, DatabaseModelPropertiesAttribute databaseModelProperties,
        CancellationToken cancellationToken)
        where TCached : ICacheableDto
    {
        // Hash set mode writes the list under the DtoKey field of the hash, matching the read in
        // GetListFromCache.
        if (cacheAttribute.IsHashset)
        {
            var cacheHashSet =
                await CacheDatabase.HashSetAsync(cacheKey, databaseModelProperties.GetTimeToLive(), cancellationToken);
            await cacheHashSet.SetDtoListAsync(cacheAttribute.DtoKey, itemsToCache, cancellationToken);
        }
        else
        {
            var cacheList =
                await CacheDatabase.DtoListAsync<TCached>(cacheKey, databaseModelProperties.GetTimeToLive(),
                    cancellationToken);
            // The list is cleared before adding, so a refill replaces earlier entries instead of
            // appending to them.
            await cacheList.ClearAsync(cancellationToken);
            await cacheList.AddAsync(itemsToCache, cancellationToken);
        }
    }
}
