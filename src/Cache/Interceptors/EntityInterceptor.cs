/*
 * Caches the results of intercepted methods whose CacheableMethodAttribute names an IEntity output
 * type and an ICacheableDto cached type that carries a Redis database attribute. Intercept checks
 * those types, then calls InterceptMethod closed over the two types, so the rest of the path runs
 * with real generics. InterceptMethod builds one CacheContext that CheckCache and
 * FetchFromDatabaseAndCache share. CheckCache tries the change tracker, then the cache, and stores
 * the generated key on the context. FetchFromDatabaseAndCache runs the target method and writes
 * its result under that key.
 */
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
using Weltetor.Wildcat.Shared.Models;
using Castle.DynamicProxy;
using Microsoft.Extensions.Options;
using Serilog;

namespace Weltetor.Wildcat.Shared.Cache.Interceptors;

public class EntityInterceptor : BaseInterceptor, IInterceptor
{
    /// <summary>
    /// Holds one closed InterceptMethod per (output, cached) type pair. Because the field is
    /// static, MakeGenericMethod runs once per pair across all instances.
    /// </summary>
    private static readonly ConcurrentDictionary<(Type OutputType, Type CachedType), MethodInfo> _interceptMethodCache = new();
    /// <summary>
    /// The parameter list must match InterceptMethod's signature exactly, or this lookup yields
    /// null.
    /// </summary>
    private static readonly MethodInfo _interceptMethodDefinition = typeof(EntityInterceptor)
        .GetMethod(nameof(InterceptMethod), BindingFlags.NonPublic | BindingFlags.Instance, null, [typeof(IInvocation), typeof(CacheableMethodAttribute), typeof(CancellationToken)], null)!;

    private readonly IContextChangeTracker _changeTracker;
    private readonly ICacheKeyService _cacheKeyService;
    private readonly CacheRedisConnectionOptions _options;

    public EntityInterceptor(
        ICacheDatabase cacheDatabase, IContextChangeTracker changeTracker,
        ICacheKeyService cacheKeyService, ILogger logger, IOptions<CacheRedisConnectionOptions> options, CircuitBreaker circuitBreaker)
        : base(logger, cacheDatabase, circuitBreaker)
    {
        _changeTracker = changeTracker;
        _cacheKeyService = cacheKeyService;
        // Options are read once here, so later option changes do not reach this instance.
        _options = options.Value;
    }

    /// <summary>
    /// Start(start measuring time) when the method starts
    /// Find the method marked with CacheableMethodAttribute
    /// Check the change tracker first
    /// Check output and cached types
    /// Check if the database model has the required attribute
    /// Try to get from cache
    /// If not found in cache, run target method
    /// Try to write CachedType to cache
    /// Return
    /// Stop(Record time) when the method ends
    /// </summary>
    /// <param name="invocation"></param>
    public void Intercept(IInvocation invocation)
    {
        CacheTelemetry.Start();
        // Uses the first CancellationToken among the call's arguments. When there is none,
        // FirstOrDefault yields null, the pattern below fails, and the call runs with None.
        var cancellationToken = CancellationToken.None;
        var argumentToken = invocation.Arguments.FirstOrDefault(a => a is CancellationToken);
        if (argumentToken is CancellationToken token)
        {
            cancellationToken = token;
        }

        var cacheAttribute = GetCacheMethodAttribute(invocation);

        // These three checks fail the call with a CacheException before any cache or database work
        // is done.
        if (!cacheAttribute.OutputType.GetInterfaces().Contains(typeof(IEntity)))
        {
            throw new CacheException($"Output type {cacheAttribute.OutputType.Name} must implement {nameof(IEntity)} for {nameof(EntityInterceptor)}.");
        }

        if (!cacheAttribute.CachedType.GetInterfaces().Contains(typeof(ICacheableDto)))
        {
            throw new CacheException($"Cached type {cacheAttribute.CachedType.Name} must implement {nameof(ICacheableDto)} for {nameof(EntityInterceptor)}.");
        }

        if (cacheAttribute.CachedType.GetDatabaseAttributeByType(DatabaseType.Redis) == null)
        {
            throw new CacheException($"Cached type {cacheAttribute.CachedType.Name} must have a {nameof(DatabaseModelPropertiesAttribute)} with {nameof(DatabaseType.Redis)} for {nameof(EntityInterceptor)}.");
        }

        // Example: a (Customer, CustomerDto) pair builds InterceptMethod<Customer, CustomerDto> on
        // first use and reuses it afterwards.
        var method = _interceptMethodCache.GetOrAdd((cacheAttribute.OutputType, cacheAttribute.CachedType), key =>
            _interceptMethodDefinition.MakeGenericMethod(key.OutputType, key.CachedType));

        // ReturnValue becomes the Task produced by the async InterceptMethod, so the proxied
        // method's return type must accept that Task.
        invocation.ReturnValue = method.Invoke(this, [invocation, cacheAttribute, cancellationToken]);
    }

    private async Task<TOutput?> InterceptMethod<TOutput, TCached>(IInvocation invocation, CacheableMethodAttribute cacheAttribute, CancellationToken cancellationToken)
        where TOutput : class, IEntity
        where TCached : ICacheableDto
    {
        // Captured so that the target method can still be run after Intercept has returned, which
        // Castle requires for proceeding from asynchronous code.
        var proceedInfo = invocation.CaptureProceedInfo();

        // This is not null here, because Intercept already rejected types without a Redis
        // attribute, which justifies the ! below.
        var databaseModelProperties = cacheAttribute.CachedType.GetDatabaseAttributeByType(DatabaseType.Redis);

        var context = new CacheContext<TOutput, TCached>(invocation, cacheAttribute, databaseModelProperties!, proceedInfo);

        // CheckCache is passed as the lookup step and FetchFromDatabaseAndCache as the fallback
        // step. Each takes the token that the base class supplies as ct.
        return await ExecuteWithCircuitBreakerAsync(
            ct => CheckCache<TOutput, TCached>(context, ct),
            ct => FetchFromDatabaseAndCache(context, ct), invocation,
            _options.CircuitBreaker.CacheOperationTimeoutMilliseconds, cancellationToken, _changeTracker.Track);
    }
    private async Task<TOutput?> CheckCache<TOutput, TCached>(CacheContext<TOutput, TCached> context, CancellationToken cancellationToken)
        where TOutput : class, IEntity
        where TCached : ICacheableDto
    {
        if (context.CacheAttribute.OutputType.GetInterfaces().Contains(typeof(IEntity)))
        {
            // A tracked entity is returned before any key is generated, so CacheKey stays null on
            // this path.
            context.OutputItem = await GetFromChangeTracker<TOutput>(context.Invocation);
            if (context.OutputItem != null)
            {
                LogTimer(context.Invocation, SourceType.ChangeTracker);
                return context.OutputItem;
            }
        }

        // The key is kept on the shared context because FetchFromDatabaseAndCache needs it to
        // write the result back.
        context.CacheKey = await _cacheKeyService.GenerateKeyAsync(context.CacheAttribute.Key,
            context.Invocation.Arguments, typeof(TCached), cancellationToken);

        context.CachedItem =
            await GetFromCache<TCached>(context.CacheKey, context.CacheAttribute, context.DatabaseModelProperties, cancellationToken);

        if (context.CachedItem != null)
        {
            // OutputType needs a public constructor that takes the cached DTO, or Activator throws
            // MissingMethodException.
            context.OutputItem = (TOutput)Activator.CreateInstance(context.CacheAttribute.OutputType, context.CachedItem)!;

            LogTimer(context.Invocation, SourceType.Cache);

            return context.OutputItem;
        }
        return null;
    }

    private async Task<TOutput?> FetchFromDatabaseAndCache<TOutput, TCached>(CacheContext<TOutput, TCached> context, CancellationToken cancellationToken)
        where TOutput : class, IEntity
        where TCached : ICacheableDto
    {
        var result = await GetFromDatabase<TOutput>(context.Proceed, context.Invocation, cancellationToken);

        // Nothing is written when the target returned null or when CheckCache never reached key
        // generation, which leaves CacheKey null.
        if (result != null && context.CacheKey != null)
        {
            try
            {
                // dynamic resolves the AddToCache overload at run time from result's actual type.
                // CancellationToken.None keeps a caller's cancellation from abandoning the write.
                await AddToCache((dynamic)result, context.CacheKey, context.CacheAttribute, context.DatabaseModelProperties,
                    CancellationToken.None);
            }
            catch (Exception ex)
            {
                // A failed write is logged and swallowed, so the database result is still
                // returned.
                Logger.Warning(ex, "EntityInterceptor: Failed to write to cache for key {CacheKey}", context.CacheKey);
            }
        }

        LogTimer(context.Invocation, SourceType.Database);
        return result;
    }
}
