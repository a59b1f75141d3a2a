/*
 * Intercepts proxied method calls whose CacheableMethodAttribute names a cached DTO type,
 * returning the value from the cache or, failing that, from the original method. Intercept checks
 * the attribute's cached type, then uses reflection to build InterceptMethod for the attribute's
 * output and cached types, and sets the invocation's return value to the task it returns. That
 * task hands a cache lookup and a database fallback to the base class's circuit breaker and hedged
 * read helper. The two paths share a CacheContext record: the cache path writes the generated key
 * into it, and the fallback reads that key to store the database result.
 */
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Weltetor.Wildcat.Shared.Cache.Attributes;
using Weltetor.Wildcat.Shared.Cache.ConfigurationOptions;
using Weltetor.Wildcat.Shared.Cache.Services;
using Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;
using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Dtos;
using Castle.DynamicProxy;
using Microsoft.Extensions.Options;
using Serilog;

namespace Weltetor.Wildcat.Shared.Cache.Interceptors;

/// <summary>
///     DTO-centric interceptor that handles caching for ICacheableDto types
/// </summary>
public class CacheableDtoInterceptor : BaseInterceptor, IInterceptor
{
    /// <summary>
    /// Holds one closed generic method per (output, cached) type pair, so MakeGenericMethod runs
    /// once per pair and the result is shared by all instances. Under a race, GetOrAdd may run the
    /// factory twice, but both results are equivalent.
    /// </summary>
    private static readonly ConcurrentDictionary<(Type OutputType, Type CachedType), MethodInfo> _interceptMethodCache = new();
    /// <summary>
    /// The explicit parameter type array picks the three-argument InterceptMethod. The lookup runs
    /// once, when the type is initialized.
    /// </summary>
    private static readonly MethodInfo _interceptMethodDefinition = typeof(CacheableDtoInterceptor)
        .GetMethod(
            nameof(InterceptMethod),
            BindingFlags.NonPublic | BindingFlags.Instance,
            null,
            [typeof(IInvocation), typeof(CacheableMethodAttribute), typeof(CancellationToken)],
            null)!;
    private readonly ICacheKeyService _cacheKeyService;
    private readonly CacheRedisConnectionOptions _options;

    public CacheableDtoInterceptor(
        ILogger logger,
        ICacheDatabase cacheDatabase,
        ICacheKeyService cacheKeyService,
        IOptions<CacheRedisConnectionOptions> options,
        Resilience.CircuitBreaker circuitBreaker
    ) : base(logger, cacheDatabase, circuitBreaker)
    {
        _cacheKeyService = cacheKeyService;
        // The options value is read once. Its CircuitBreaker section supplies the hedge delay and
        // the cache timeout used on every call.
        _options = options.Value;
    }

    public void Intercept(IInvocation invocation)
    {
        CacheTelemetry.Start();

        var cancellationToken = CancellationToken.None;

        // Arguments are boxed objects, so the pattern match below unboxes the first
        // CancellationToken argument. If the method has none, CancellationToken.None is used.
        var cancellationTokenArg = invocation.Arguments.FirstOrDefault(a => a is CancellationToken);
        
        if (cancellationTokenArg is CancellationToken ct)
        {
            cancellationToken = ct;
        }

        var cacheAttribute = GetCacheMethodAttribute(invocation);

        // GetInterfaces also returns interfaces inherited from base types, so an implementation
        // anywhere in the hierarchy passes.
        var isCacheable = cacheAttribute.CachedType.GetInterfaces().Contains(typeof(ICacheableDto));
        
        if (!isCacheable)
        {
            throw new CacheException($"Cached type {cacheAttribute.CachedType.Name} must implement {nameof(ICacheableDto)} for {nameof(CacheableDtoInterceptor)}.");
        }

        // Both checks run before any reflection, so a misconfigured type throws from Intercept
        // itself instead of faulting the returned task.
        if (cacheAttribute.CachedType.GetDatabaseAttributeByType(DatabaseType.Redis) == null)
        {
            throw new CacheException($"Cached type {cacheAttribute.CachedType.Name} must have a {nameof(DatabaseModelPropertiesAttribute)} with {nameof(DatabaseType.Redis)} for {nameof(CacheableDtoInterceptor)}.");
        }

        // For example, output OrderView with cached OrderDto yields InterceptMethod<OrderView,
        // OrderDto>, built on the first call and reused afterwards.
        var interceptMethod = _interceptMethodCache.GetOrAdd(
            (cacheAttribute.OutputType, cacheAttribute.CachedType),
            key => _interceptMethodDefinition.MakeGenericMethod(key.OutputType, key.CachedType)
        );
        // InterceptMethod is async, so its exceptions land in the returned Task<TOutput?> rather
        // than being thrown by Invoke. The proxied method's return type must accept that task.
        invocation.ReturnValue = interceptMethod
            .Invoke(this, [invocation, cacheAttribute, cancellationToken]);
    }

    private async Task<TOutput?> InterceptMethod<TOutput, TCached>(IInvocation invocation, CacheableMethodAttribute cacheAttribute, CancellationToken cancellationToken)
        where TOutput : class
        where TCached : ICacheableDto
    {
        // Proceed info is captured before the first await, while the call is still running
        // synchronously inside Intercept. This lets the database fallback run the original method
        // later.
        var proceed = invocation.CaptureProceedInfo();
        
        var databaseModelProperties = cacheAttribute.CachedType.GetDatabaseAttributeByType(DatabaseType.Redis);
        
        var context = new CacheContext<TOutput, TCached>(invocation, cacheAttribute, databaseModelProperties, proceed);

        // Use circuit breaker + hedged read pattern for cache reads with database fallback
        return await ExecuteWithCircuitBreakerAndHedgedReadAsync<TOutput>(
            cacheOperation: ct => CheckCache<TOutput, TCached>(context, ct),
            fallbackOperation: ct => FetchFromDatabaseAndCache<TOutput, TCached>(context, ct),
            invocation: invocation,
            hedgeDelayMilliseconds: _options.CircuitBreaker.HedgeDelayMilliseconds,
            maxCacheMilliseconds: _options.CircuitBreaker.CacheOperationTimeoutMilliseconds,
            cancellationToken: cancellationToken,
            onCacheHit: null
        );
    }

    /// <summary>
    /// Check cache and return result if found - simplified method for circuit breaker
    /// </summary>
    private async Task<TOutput?> CheckCache<TOutput, TCached>(
        CacheContext<TOutput, TCached> context,
        CancellationToken cancellationToken)
        where TOutput : class
        where TCached : ICacheableDto
    {
        var outputType = context.CacheAttribute.OutputType;
        
        // The key is built from the attribute's key, the call arguments and the cached type. It is
        // stored on the context so the fallback can write under the same key.
        context.CacheKey = await _cacheKeyService.GenerateKeyAsync(context.CacheAttribute.Key, context.Invocation.Arguments, context.CacheAttribute.CachedType, cancellationToken);
        
        context.CachedItem = await GetFromCache<TCached>(context.CacheKey, context.CacheAttribute, context.DatabaseModelProperties, cancellationToken);

        if (context.CachedItem != null)
        {
            // A request cancelled after a hit stops here, before the cached item is converted.
            cancellationToken.ThrowIfCancellationRequested();

            if (outputType == context.CacheAttribute.CachedType)
            {
                // When the two types match, the item is returned as is. If the cast fails, `as`
                // yields null.
                context.OutputItem = context.CachedItem as TOutput;
            }
            else
            {
                // Otherwise OutputType needs a public constructor that takes the cached item.
                // Without one, Activator throws MissingMethodException.
                context.OutputItem = (TOutput?)Activator.CreateInstance(context.CacheAttribute.OutputType, context.CachedItem);
            }

            LogTimer(context.Invocation, SourceType.Cache);

            return context.OutputItem;
        }

        // A miss returns null.
        return default;
    }

    /// <summary>
    /// Fetch from database and cache the result - fallback method for circuit breaker
    /// </summary>
    private async Task<TOutput?> FetchFromDatabaseAndCache<TOutput, TCached>(
        CacheContext<TOutput, TCached> context,
        CancellationToken cancellationToken)
        where TOutput : class
        where TCached : ICacheableDto
    {
        // Runs the intercepted method through the captured proceed info.
        var dbResult = await GetFromDatabase<TOutput>(context.Proceed, context.Invocation, cancellationToken);

        // If the cache path has not yet set CacheKey when this runs, the result is returned
        // uncached.
        if (dbResult != null && context.CacheKey != null)
        {
            try
            {
                // A result that already implements ICacheableDto is cached directly. Any other
                // result is wrapped through a CachedType constructor that takes it.
                var cachableItem = dbResult as ICacheableDto ??
                                   (ICacheableDto)Activator.CreateInstance(context.CacheAttribute.CachedType, dbResult)!;

                // Use CancellationToken.None for cache write - fire-and-forget semantics
                // This ensures the cache update completes independently of the main request lifecycle
                await AddToCache(cachableItem, context.CacheKey, context.CacheAttribute, context.DatabaseModelProperties, CancellationToken.None);
            }
            catch (Exception ex)
            {
                // Write and wrapping failures are only logged, so the caller still gets the
                // database result.
                Logger.Warning(ex, "CacheableDtoInterceptor: Failed to write to cache for key {CacheKey}", context.CacheKey);
            }
        }

        // The call is timed as a database read whether or not the cache write succeeded.
        LogTimer(context.Invocation, SourceType.Database);

        return dbResult;
    }
}

/// <summary>
/// Context for cache check operations to reduce parameter passing
/// </summary>
public record CacheContext<TOutput, TCached>(
    IInvocation Invocation,
    CacheableMethodAttribute CacheAttribute,
    DatabaseModelPropertiesAttribute? DatabaseModelProperties,
    IInvocationProceedInfo Proceed)
{
    /// <summary>
    /// Set by CheckCache only on a hit. These mutable properties also take part in record equality.
    /// </summary>
    public TOutput? OutputItem { get; set; }
    public TCached? CachedItem { get; set; }
    /// <summary>
    /// Null until key generation finishes.
    /// </summary>
    public string? CacheKey { get; set; }
}

/// <summary>
/// Context for list cache check operations
/// </summary>
public record ListCacheContext<TCached, TOutput>(
    IInvocation Invocation,
    CacheableMethodAttribute CacheAttribute,
    DatabaseModelPropertiesAttribute? DatabaseModelProperties,
    IInvocationProceedInfo Proceed)
{
    /// <summary>
    /// The only mutable state here is the key.
    /// </summary>
    public string? CacheKey { get; set; }
}

/// <summary>
/// Context for dictionary cache check operations
/// </summary>
public record DictionaryCacheContext<TKey, TValue, TCached>(
    IInvocation Invocation,
    CacheableMethodAttribute CacheAttribute,
    DatabaseModelPropertiesAttribute? DatabaseModelProperties,
    IInvocationProceedInfo Proceed)
{
    /// <summary>
    /// Stores one key string for each TKey.
    /// </summary>
    public Dictionary<TKey, string>? CacheKeys { get; set; }
}
