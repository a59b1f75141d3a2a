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
using System.Collections;
using static Weltetor.Wildcat.Shared.Services.Cache.CacheDatabase.CacheDatabase;

namespace Weltetor.Wildcat.Shared.Interceptors.Cache;

/// <summary>
/// Intercepts method calls to implement caching for dictionary results using an interceptor pattern.
/// </summary>
public class DictionaryInterceptor : BaseInterceptor, IInterceptor
{
    private readonly ICacheKeyService _cacheKeyService;

    /// <summary>
    /// Initializes a new instance of the <see cref="DictionaryInterceptor"/> class.
    /// </summary>
    /// <param name="logger">The logger instance for logging operations.</param>
    /// <param name="cacheDatabase">The cache database service instance.</param>
    /// <param name="cacheKeyService">The service generating cache keys.</param>
    public DictionaryInterceptor(ILogger logger, ICacheDatabase cacheDatabase, ICacheKeyService cacheKeyService)
        : base(logger, cacheDatabase)
    {
        _cacheKeyService = cacheKeyService;
    }

    /// <summary>
    /// Intercepts method invocations to handle caching logic for dictionary results.
    /// </summary>
    /// <param name="invocation">The method invocation details.</param>
    public void Intercept(IInvocation invocation)
    {
        ExecuteWithErrorHandling(() =>
        {
            // The token falls back to None when the intercepted method has no CancellationToken
            // argument. Only the first one found is used.
            var cancellationToken = CancellationToken.None;
            var cancellationTokenObj = invocation.Arguments.FirstOrDefault(arg => arg is CancellationToken);
            if (cancellationTokenObj is CancellationToken ct)
                cancellationToken = ct;

            var cacheAttribute = GetCacheMethodAttribute(invocation);
            // This and the following checks run before any cache access, so a misconfigured method
            // fails on every call rather than only on a cache miss.
            if (!cacheAttribute.CachedType.GetInterfaces().Contains(typeof(ICacheableDto)))
            {
                throw new CacheException($"Cached type {cacheAttribute.CachedType.Name} must implement {nameof(ICacheableDto)} for {nameof(DictionaryInterceptor)}.");
            }

            // The Redis model attribute is required here. InterceptMethod reads it again, so both
            // reads depend on the same attribute.
            var databaseModelProperties = cacheAttribute.CachedType.GetDatabaseAttributeByType(DatabaseType.Redis);
            if (databaseModelProperties == null)
            {
                throw new CacheException($"Cached type {cacheAttribute.CachedType.Name} must have a {nameof(DatabaseModelPropertiesAttribute)} with {nameof(DatabaseType.Redis)} for {nameof(DictionaryInterceptor)}.");
            }

            var firstArgType = invocation.Arguments.FirstOrDefault()?.GetType();
            if (firstArgType != null && firstArgType.IsGenericType && firstArgType.GetGenericTypeDefinition() == typeof(IEnumerable<>))
            {
                throw new CacheException($"First argument of method {invocation.Method.Name} must be a list for {nameof(DictionaryInterceptor)}.");
            }

            // OutputType must be a generic type with at least two type arguments, key then value.
            // Otherwise the index lookups throw.
            var outputKeyItem = cacheAttribute.OutputType.GenericTypeArguments[0] == typeof(string) ? string.Empty : Activator.CreateInstance(cacheAttribute.OutputType.GenericTypeArguments[0], true);
            var outputValueItem = Activator.CreateInstance(cacheAttribute.OutputType.GenericTypeArguments[1], true);
            var cachedItem = Activator.CreateInstance(cacheAttribute.CachedType, true);

            // The dynamic casts make the runtime bind InterceptMethod's generic parameters to the
            // actual key, value and cached types. The three instances exist only to carry those
            // types, and they are created with nonpublic constructors allowed.
            return InterceptMethod(invocation, (dynamic)outputKeyItem, (dynamic)outputValueItem, (dynamic)cachedItem, cacheAttribute, cancellationToken);
        }, invocation);
    }

    /// <summary>
    /// Executes the cached method call logic, checking cache for dictionary entries and fetching from database if necessary.
    /// </summary>
    /// <typeparam name="TKey">The type of the dictionary's key.</typeparam>
    /// <typeparam name="TValue">The type of the dictionary's value.</typeparam>
    /// <typeparam name="TCached">The type of object being cached.</typeparam>
    /// <param name="invocation">The method invocation details.</param>
    /// <param name="cacheAttribute">Caching attributes defining cache behavior.</param>
    /// <param name="cancellationToken">Token for cancellation.</param>
    /// <returns>A dictionary with cached or freshly fetched items.</returns>
    private async Task<Dictionary<TKey, TValue>> InterceptMethod<TKey, TValue, TCached>(IInvocation invocation, TKey outputKeyItem, TValue outputValueItem, TCached cachedItem, CacheableMethodAttribute cacheAttribute, CancellationToken cancellationToken)
        where TValue : class
        where TCached : class, ICacheableDto
    {
        // Retrieve database attribute for caching
        var databaseModelProperties = cacheAttribute.CachedType.GetDatabaseAttributeByType(DatabaseType.Redis);

        // Capture invocation proceed info for potential direct execution
        var proceed = invocation.CaptureProceedInfo();

        // Convert first argument to a collection if possible
        var firstArgType = invocation.Arguments.FirstOrDefault()?.GetType();
        object[] firstArgumentList;
        // Anything enumerable is accepted, including strings, and it is fully materialised so the
        // requested count can be compared with the cache hits.
        if (firstArgType != null && typeof(IEnumerable).IsAssignableFrom(firstArgType))
        {
            firstArgumentList = ((IEnumerable)invocation.Arguments[0]).Cast<object>().ToArray();
        }
        else
        {
            throw new CacheException("First argument must be an enumerable collection.");
        }

        // Generate cache keys for each item in the collection
        var cacheKeys = await _cacheKeyService.GenerateKeysAsync<TKey>(cacheAttribute.Key, invocation.Arguments, typeof(TCached), cancellationToken);

        // Attempt to retrieve all items from cache
        var cachedItems = await GetFromCache<TKey, TCached>(cacheKeys, cacheAttribute, databaseModelProperties, cancellationToken);
        
        // Return if all items exist in cache
        if (cachedItems.Count == firstArgumentList.Length)
        {
            Dictionary<TKey, TValue> result;
            if (typeof(TCached) == typeof(TValue))
            {
                // When the cached type and the value type are the same, the cached object is
                // returned as is, with no copy.
                result = cachedItems.ToDictionary(c => c.Key, c => c.Value as TValue);
            }
            else
            {
                // When the cached type differs from the value type, TValue needs a constructor
                // that takes the cached item as its single argument. Otherwise Activator throws at
                // runtime.
                result = cachedItems.ToDictionary(c => c.Key, c => (TValue)Activator.CreateInstance(typeof(TValue), [c.Value]));
            }
            LogTimer(invocation, SourceType.Cache);
            return result;
        }

        // Fallback to database if cache is incomplete
        var outputItems = await GetFromDatabase<Dictionary<TKey, TValue>>(proceed, invocation);
        if (outputItems == null)
        {
            // A null result from the original method is passed through unchanged. Nothing is
            // cached and no timer is logged.
            return null;
        }

        // Cache retrieved items for future use
        foreach (var outputItem in outputItems)
        {
            // Keys the database returns that were not among the pre-generated cache keys get a key
            // built from the returned key and the remaining arguments. Those entries are still
            // cached.
            if (!cacheKeys.TryGetValue(outputItem.Key, out string key))
            {
                key = await _cacheKeyService.GenerateKeyAsync(cacheAttribute.Key, new object[] { outputItem.Key, invocation.Arguments[1..] }, typeof(TCached), cancellationToken);
            }
            // An entity value is stored as its DTO; any other value that is not an ICacheableDto
            // needs a TCached constructor taking it.
            var cacheValue = outputItem.Value as ICacheableDto
                ?? (outputItem.Value as IDtoable<ICacheableDto>)?.CreateDto()
                ?? (ICacheableDto)Activator.CreateInstance(typeof(TCached), outputItem.Value)!;
            await AddToCache(cacheValue, key, cacheAttribute, databaseModelProperties, cancellationToken);
        }

        LogTimer(invocation, SourceType.Database);
        return outputItems;
    }

    /// <summary>
    /// Retrieves cached items from a dictionary of cache keys, adding those found to a new dictionary.
    /// </summary>
    /// <typeparam name="TKey">The type of the dictionary keys.</typeparam>
    /// <typeparam name="TCached">The type of cached items, which must implement <see cref="ICacheableDto"/>.</typeparam>
    /// <param name="cacheKeys">A dictionary mapping keys of type <typeparamref name="TKey"/> to cache keys used to retrieve cached items.</param>
    /// <param name="cacheAttribute">Caching attributes defining cache behavior.</param>
    /// <param name="databaseModelProperties">Properties of the database model that might affect cache storage.</param>
    /// <param name="cancellationToken">Token for cancellation.</param>
    /// <returns>
    /// A dictionary where keys are of type <typeparamref name="TKey"/> and values are the cached items of type <typeparamref name="TCached"/>.
    /// Only cached items that were successfully retrieved are included in the result.
    /// </returns>
    private async Task<Dictionary<TKey, TCached>> GetFromCache<TKey, TCached>(Dictionary<TKey, string> cacheKeys, CacheableMethodAttribute cacheAttribute, DatabaseModelPropertiesAttribute databaseModelProperties, CancellationToken cancellationToken) where TCached : ICacheableDto
    {
        var cachedItems = new Dictionary<TKey, TCached>();
        // Keys are looked up one at a time, one cache round trip per key. Misses are left out, so
        // the result can be smaller than the key set.
        foreach (var cacheKey in cacheKeys)
        {
            var cachedItem = await GetFromCache<TCached>(cacheKey.Value, cacheAttribute, databaseModelProperties, cancellationToken);
            if (cachedItem != null)
            {
                cachedItems.Add(cacheKey.Key, cachedItem);
            }
        }
        return cachedItems;
    }
}
