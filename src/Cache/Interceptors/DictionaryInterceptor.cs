using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;
using Weltetor.Wildcat.Shared.Cache.Attributes;
using Weltetor.Wildcat.Shared.Cache.ConfigurationOptions;
using Weltetor.Wildcat.Shared.Cache.Resilience;
using Weltetor.Wildcat.Shared.Cache.Services;
using Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.Extensions;
using Castle.DynamicProxy;
using Microsoft.Extensions.Options;
using Serilog;

namespace Weltetor.Wildcat.Shared.Cache.Interceptors;

/// <summary>
///     DictionaryInterceptor is an interceptor that provides caching functionality for dictionary-based methods.
///     It intercepts method calls, attempts to retrieve cached values, and stores newly fetched values in the cache.
///     This ensures efficient data retrieval by minimizing redundant database calls.
/// </summary>
public class DictionaryInterceptor : BaseInterceptor, IInterceptor
{
    /// <summary>
    /// Shared across all interceptor instances; ConcurrentDictionary allows concurrent first-time
    /// lookups, where the factory may run more than once but only one method is kept.
    /// </summary>
    private static readonly ConcurrentDictionary<(Type KeyType, Type ValueType, Type CachedType), MethodInfo>
        _interceptMethodCache = new();

    /// <summary>
    /// Resolved by name, so renaming InterceptMethod or changing its parameter list makes this null
    /// and fails type initialization.
    /// </summary>
    private static readonly MethodInfo _interceptMethodDefinition =
        typeof(DictionaryInterceptor).GetMethod(
            "InterceptMethod",
            BindingFlags.NonPublic | BindingFlags.Instance,
            null,
            [
                typeof(IInvocation),
                typeof(CacheableMethodAttribute),
                typeof(CancellationToken)
            ],
            null)!;

    private readonly ICacheKeyService _cacheKeyService;

    private readonly CacheRedisConnectionOptions _options;

    public DictionaryInterceptor(ILogger logger, ICacheDatabase cacheDatabase, ICacheKeyService cacheKeyService,
        IOptions<CacheRedisConnectionOptions> options, CircuitBreaker circuitBreaker) 
        : base(logger, cacheDatabase, circuitBreaker)
    {
        _cacheKeyService = cacheKeyService;
        _options = options.Value;
    }

    /// <summary>
    ///     Intercepts the invocation of a method and implements dictionary caching logic.
    /// </summary>
    /// <param name="invocation">The invocation object containing method details and arguments.</param>
    public void Intercept(IInvocation invocation)
    {
        CacheTelemetry.Start();

        // Falls back to None when the intercepted method takes no token.
        var cancellationToken = CancellationToken.None;

        // Get cancellation token
        if (invocation.Arguments.FirstOrDefault(a => a is CancellationToken) is CancellationToken token)
        {
            cancellationToken = token;
        }

        var cacheAttribute = GetCacheMethodAttribute(invocation);

        // Validate cached type implements required interface and has database attribute
        if (!cacheAttribute.CachedType.GetInterfaces().Contains(typeof(ICacheableDto)))
            throw new CacheException(
                $"Cached type {cacheAttribute.CachedType.Name} must implement {nameof(ICacheableDto)} for {nameof(DictionaryInterceptor)}.");

        if (cacheAttribute.CachedType.GetDatabaseAttributeByType(DatabaseType.Redis) == null)
            throw new CacheException(
                $"Cached type {cacheAttribute.CachedType.Name} must have a {nameof(DatabaseModelPropertiesAttribute)} with {nameof(DatabaseType.Redis)} for {nameof(DictionaryInterceptor)}.");

        // Validate first argument is list/enumerable
        var firstArgType = invocation.Arguments.FirstOrDefault()?.GetType();
        if (firstArgType != null && firstArgType.IsGenericType &&
            firstArgType.GetGenericTypeDefinition() == typeof(IEnumerable<>))
            throw new CacheException(
                $"First argument of method {invocation.Method.Name} must be a list for {nameof(DictionaryInterceptor)}.");

        // OutputType is expected to be a two-argument generic dictionary type; its arguments
        // select TKey and TValue.
        var keyType = cacheAttribute.OutputType.GenericTypeArguments[0];
        var valueType = cacheAttribute.OutputType.GenericTypeArguments[1];
        var cachedType = cacheAttribute.CachedType;

        // Invoke the intercepted method asynchronously
        var intercept = _interceptMethodCache.GetOrAdd((keyType, valueType, cachedType),
            static t => _interceptMethodDefinition.MakeGenericMethod(t.KeyType, t.ValueType, t.CachedType));

        // The closed generic is built per (key, value, cached) triple and memoized, so reflection
        // cost is paid once per combination; the returned Task becomes the proxy's return value,
        // so the intercepted method must return Task<Dictionary<TKey, TValue>>.
        invocation.ReturnValue = intercept.Invoke(this, [invocation, cacheAttribute, cancellationToken]);
    }

    /// <summary>
    ///     Intercepts a method to add caching functionality.
    /// </summary>
    /// <param name="invocation">The invocation object containing the method and arguments.</param>
    /// <param name="cacheAttribute">The cacheable method attribute defining cache behavior.</param>
    /// <param name="cancellationToken">Cancellation token for async operations.</param>
    /// <returns>The cached or fetched dictionary result.</returns>
    private async Task<Dictionary<TKey, TValue>> InterceptMethod<TKey, TValue, TCached>(IInvocation invocation,
        CacheableMethodAttribute cacheAttribute, CancellationToken cancellationToken)
        where TValue : class where TCached : class, ICacheableDto
    {
        // Proceed info must be captured before the first await; once Intercept returns, the
        // invocation can no longer be proceeded directly from the async continuation.
        var proceedInfo = invocation.CaptureProceedInfo();

        // Get database attribute for this cached type
        var databaseModelProperties = cacheAttribute.CachedType.GetDatabaseAttributeByType(DatabaseType.Redis);

        // Create context to avoid multiple captured variables
        var context = new DictionaryCacheContext<TKey, TValue, TCached>(invocation, cacheAttribute,
            databaseModelProperties, proceedInfo);

        // Execute hedged read with cache timeout, falling back to database
        return await ExecuteWithCircuitBreakerAndHedgedReadAsync(
            ct => CheckCache<TKey, TValue, TCached>(context, ct),
            ct => FetchFromDatabaseAndCache<TKey, TValue, TCached>(context, ct),
            invocation,
            _options.CircuitBreaker.HedgeDelayMilliseconds,
            _options.CircuitBreaker.CacheOperationTimeoutMilliseconds,
            cancellationToken);
    }

    /// <summary>
    ///     Checks the cache for all items in the dictionary request.
    /// </summary>
    private async Task<Dictionary<TKey, TValue>?> CheckCache<TKey, TValue, TCached>(
        DictionaryCacheContext<TKey, TValue, TCached> context,
        CancellationToken cancellationToken)
        where TValue : class where TCached : class, ICacheableDto
    {
        // Validate first argument type
        if (context.Invocation.Arguments.FirstOrDefault()?.GetType() is not { } inputType ||
            !typeof(IEnumerable).IsAssignableFrom(inputType))
            throw new CacheException("First argument must be an enumerable collection.");

        // The input is materialized once so its element count can be compared against the cache
        // hits.
        object[] firstArgumentList = ((IEnumerable)context.Invocation.Arguments[0]).Cast<object>().ToArray();

        // Generate cache keys for all items
        context.CacheKeys = await _cacheKeyService.GenerateKeysAsync<TKey>(
            context.CacheAttribute.Key, context.Invocation.Arguments, typeof(TCached), cancellationToken);

        // Check cache for all items
        var cachedItems = await GetFromCache<TKey, TCached>(context.CacheKeys, context.CacheAttribute,
            context.DatabaseModelProperties, cancellationToken);

        // If all items in cache, return them
        if (cachedItems.Count == firstArgumentList.Length)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // When the cached type differs from the value type, TValue must have a public
            // constructor taking a TCached, or Activator throws here.
            var result = typeof(TCached) == typeof(TValue)
                ? cachedItems.ToDictionary(c => c.Key, c => c.Value as TValue)
                : cachedItems.ToDictionary(c => c.Key, c => (TValue)Activator.CreateInstance(typeof(TValue), c.Value)!);

            LogTimer(context.Invocation, SourceType.Cache);
            return result;
        }

        // Null signals a cache miss to the hedged read, which then relies on the database path.
        return null;
    }

    /// <summary>
    ///     Fetches data from database and caches individual items.
    /// </summary>
    private async Task<Dictionary<TKey, TValue>> FetchFromDatabaseAndCache<TKey, TValue, TCached>(
        DictionaryCacheContext<TKey, TValue, TCached> context,
        CancellationToken cancellationToken)
        where TValue : class where TCached : class, ICacheableDto
    {
        var outputItems =
            await GetFromDatabase<Dictionary<TKey, TValue>>(context.Proceed, context.Invocation, cancellationToken);

        // Cache each item individually if not null
        if (outputItems != null && context.CacheKeys != null)
        {
            // One failed write stops the remaining writes for this call, but the database result
            // is still returned.
            try
            {
                foreach (var outputItem in outputItems)
                {
                    // Keys returned by the database that were not part of the request get a key
                    // built from the item key plus the remaining arguments, so later lookups with
                    // the same trailing arguments resolve to the same entry.
                    if (!context.CacheKeys.TryGetValue(outputItem.Key, out var cacheKey))
                        cacheKey = await _cacheKeyService.GenerateKeyAsync(
                            context.CacheAttribute.Key,
                            [outputItem.Key, context.Invocation.Arguments[1..]],
                            typeof(TCached), CancellationToken.None);
                    // Writes use None so a cancelled caller does not leave a partial set behind
                    // mid-loop; an entity value is stored as its DTO, and any other TValue that is
                    // not an ICacheableDto needs a TCached constructor taking it.
                    var cacheValue = outputItem.Value as ICacheableDto
                        ?? (outputItem.Value as IDtoable<ICacheableDto>)?.CreateDto()
                        ?? (ICacheableDto)Activator.CreateInstance(typeof(TCached), outputItem.Value)!;
                    await AddToCache(cacheValue, cacheKey, context.CacheAttribute,
                        context.DatabaseModelProperties, CancellationToken.None);
                }
            }
            catch (Exception e)
            {
                // Log cache write error but don't fail the request
                Logger.Warning(e, "DictionaryInterceptor: Failed to write to cache");
            }
        }

        LogTimer(context.Invocation, SourceType.Database);
        return outputItems;
    }

    /// <summary>
    ///     Retrieves multiple cached items from the cache for the specified dictionary keys.
    /// </summary>
    private async Task<Dictionary<TKey, TCached>> GetFromCache<TKey, TCached>(
        Dictionary<TKey, string> cacheKeys,
        CacheableMethodAttribute cacheAttribute,
        DatabaseModelPropertiesAttribute databaseModelProperties,
        CancellationToken cancellationToken) where TCached : ICacheableDto
    {
        var cachedItems = new Dictionary<TKey, TCached>();

        foreach (var cacheKey in cacheKeys)
        {
            // Keys are read one at a time, so latency grows with the number of requested ids and
            // counts against the cache operation timeout.
            var item = await GetFromCache<TCached>(cacheKey.Value, cacheAttribute, databaseModelProperties,
                cancellationToken);
            if (item != null)
                cachedItems.Add(cacheKey.Key, item);
        }

        return cachedItems;
    }
}
