/*
 * Serves results of intercepted proxy methods from a Redis-backed cache and falls back to the real
 * method on a miss. Intercept picks up any cancellation token, checks that the attribute's cached
 * type implements ICacheableDto and has a Redis database attribute, then passes dynamic instances
 * so the generic InterceptMethod is bound at runtime to the attribute's output and cached types.
 * InterceptMethod builds a key from the call arguments and returns a cache hit if one exists.
 * Otherwise it proceeds to the underlying method, caches any non-null result and returns it.
 */
using System.Threading;
using Weltetor.Wildcat.Shared.Attributes.Cache;
using Weltetor.Wildcat.Shared.Cache;
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.Services.Cache;
using Weltetor.Wildcat.Shared.Services.Cache.CacheDatabase;
using Castle.DynamicProxy;
using Serilog;

namespace Weltetor.Wildcat.Shared.Interceptors.Cache;

public class CacheableDtoInterceptor : BaseInterceptor, IInterceptor
{
    private readonly ICacheKeyService _cacheKeyService;

    public CacheableDtoInterceptor(ILogger logger, ICacheDatabase cacheDatabase, ICacheKeyService cacheKeyService) : base(logger, cacheDatabase)
    {
        _cacheKeyService = cacheKeyService;
    }

    public void Intercept(IInvocation invocation)
    {
        ExecuteWithErrorHandling(() =>
        {
            // Without a CancellationToken argument, the cache calls run with
            // CancellationToken.None.
            var cancellationToken = CancellationToken.None;
            
            // Need to get this in case it errors out when looking at attribute types.
            if (invocation.Arguments.FirstOrDefault(x => x is CancellationToken) is CancellationToken token)
            {
                cancellationToken = token;
            }
            
            var cacheAttribute = GetCacheMethodAttribute(invocation);
            
            // Only interfaces implemented directly or inherited are checked, so a cached type
            // without ICacheableDto fails before any cache or method work.
            if (!cacheAttribute.CachedType.GetInterfaces().Contains(typeof(ICacheableDto)))
            {
                throw new CacheException($"Cached type {cacheAttribute.CachedType.Name} must implement {nameof(ICacheableDto)} for {nameof(CacheableDtoInterceptor)}.");
            }

            if (cacheAttribute.CachedType.GetDatabaseAttributeByType(DatabaseType.Redis) == null)
            {
                throw new CacheException($"Cached type {cacheAttribute.CachedType.Name} must have a {nameof(DatabaseModelPropertiesAttribute)} with {nameof(DatabaseType.Redis)} for {nameof(CacheableDtoInterceptor)}.");
            }

            // The values are replaced inside InterceptMethod; they exist only so dynamic dispatch
            // can infer TOutput and TCached, and the true flag allows non-public parameterless
            // constructors.
            dynamic? outputItem = Activator.CreateInstance(cacheAttribute.OutputType, true); // creates an object of same type as Output
            dynamic cachedItem = Activator.CreateInstance(cacheAttribute.CachedType, true); // creates an object of same type as Cache
            
            return InterceptMethod(invocation, outputItem, cachedItem, cacheAttribute, cancellationToken);
        }, invocation);
    }

    private async Task<TOutput> InterceptMethod<TOutput, TCached>(IInvocation invocation, TOutput? outputItem, TCached cachedItem, CacheableMethodAttribute cacheAttribute, CancellationToken cancellationToken) where TOutput : class where TCached : ICacheableDto
    {
        var outputType = cacheAttribute.OutputType;
        var databaseModelProperties = cacheAttribute.CachedType.GetDatabaseAttributeByType(DatabaseType.Redis);
        // Captured before the first await, so the real method can still be invoked after Intercept
        // has already returned.
        var proceed = invocation.CaptureProceedInfo();
        var cacheKey = await _cacheKeyService.GenerateKeyAsync(cacheAttribute.Key, invocation.Arguments, cacheAttribute.CachedType, cancellationToken);

        cachedItem = await GetFromCache<TCached>(cacheKey, cacheAttribute, databaseModelProperties, cancellationToken);

        if (cachedItem != null)
        {
            if (outputType == cacheAttribute.CachedType)
            {
                outputItem = cachedItem as TOutput;
            }
            else
            {
                // When the types differ, OutputType needs a constructor that accepts the cached
                // item.
                outputItem = (TOutput)Activator.CreateInstance(cacheAttribute.OutputType, cachedItem)!; // Will map the values in the constructor
            }
            LogTimer(invocation, SourceType.Cache);
            return outputItem!;
        }

        outputItem = await GetFromDatabase<TOutput>(proceed, invocation);

        if (outputItem == null)
        {
            // A null result is not cached, so the next identical call reaches the underlying
            // method again.
            return default!;
        }

        // An output that already implements ICacheableDto is cached as-is; otherwise CachedType
        // needs a constructor that accepts the output.
        var outputCacheItem = outputItem as ICacheableDto ?? (ICacheableDto)Activator.CreateInstance(cacheAttribute.CachedType, outputItem)!;

        await AddToCache(outputCacheItem, cacheKey, cacheAttribute, databaseModelProperties, cancellationToken);
        
        LogTimer(invocation, SourceType.Database);
        return outputItem;
    }
}
