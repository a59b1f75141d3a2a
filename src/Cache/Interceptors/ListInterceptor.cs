/*
 * Intercepts proxied methods that return a task of a list, serving the list from the change
 * tracker, a cache database or the real method, in that order. Intercept checks the method's
 * CacheableMethodAttribute and the Redis attribute on the cached type, then uses cached reflection
 * to call a generic wrapper for the (cached, output) type pair. The wrapper returns a Task shaped
 * as either IReadOnlyList or List. The shared path runs the cache lookup and the database fallback
 * through base-class circuit-breaker helpers. Database results are written back to a cache list or
 * hash set on a best-effort basis.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using Weltetor.Wildcat.Shared.Cache.Attributes;
using Weltetor.Wildcat.Shared.Cache.ConfigurationOptions;
using Weltetor.Wildcat.Shared.Cache.Resilience;
using Weltetor.Wildcat.Shared.Cache.Services;
using Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Databases.Redis;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.Models;
using Castle.DynamicProxy;
using Microsoft.Extensions.Options;
using Serilog;

namespace Weltetor.Wildcat.Shared.Cache.Interceptors;

public class ListInterceptor(
        ICacheDatabase cacheDatabase,
        ICacheKeyService cacheKeyService,
        IContextChangeTracker changeTracker,
        ILogger logger,
        IOptions<CacheRedisConnectionOptions> options,
        CircuitBreaker circuitBreaker )
    : BaseInterceptor( logger, cacheDatabase, circuitBreaker ), IInterceptor
{
    private readonly IContextChangeTracker _changeTracker = changeTracker;
    private readonly ICacheKeyService _cacheKeyService = cacheKeyService;
    /// <summary>
    /// Read once at construction; the circuit-breaker timeout and hedge delay passed to the base
    /// helpers come from here.
    /// </summary>
    private readonly CacheRedisConnectionOptions _options = options.Value;

    // Cache for accessing generic method definitions
    private static readonly ConcurrentDictionary<
            (Type CachedType, Type OutputType),
            System.Reflection.MethodInfo
    > _interceptMethodCache = new();

    /// <summary>
    /// The open generic wrapper is found by name, non-public instance binding and exact parameter
    /// types. Any change to InterceptMethodWrapper's parameters must be mirrored here, or the field
    /// holds null and the first MakeGenericMethod call fails.
    /// </summary>
    private static readonly System.Reflection.MethodInfo _interceptMethodDefinition
        = typeof(ListInterceptor).GetMethod(
            nameof(InterceptMethodWrapper),
            System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic,
            null,
            [ typeof(IInvocation), typeof(CacheableMethodAttribute), typeof(DatabaseModelPropertiesAttribute), typeof(CancellationToken) ],
            null)!; // Non-generic wrapper to invoke generic method

    /// <summary>
    /// Runs synchronously and only assigns invocation.ReturnValue to the Task built by the generic
    /// wrapper, so the caller awaits the whole cache and database pipeline.
    /// </summary>
    public void Intercept( IInvocation invocation )
    {
        CacheTelemetry.Start();

        var cancellationToken = CancellationToken.None;
        // Takes the first CancellationToken among the arguments; when there is none, the pipeline
        // runs with CancellationToken.None.
        var ct = invocation.Arguments.FirstOrDefault( a => a is CancellationToken );
        if ( ct is CancellationToken t )
        {
            cancellationToken = t;
        }

        var cacheAttribute = GetCacheMethodAttribute( invocation );
        // Both attribute types must be closed generics with one argument. For example, OutputType
        // IReadOnlyList<X> gives X, and a non-generic type makes the [0] index throw.
        var outputType = cacheAttribute.OutputType.GenericTypeArguments[ 0 ];
        var cachedType = cacheAttribute.CachedType.GenericTypeArguments[ 0 ];
        bool outputIsEntity = typeof( IEntity ).IsAssignableFrom( outputType );
        bool cachedIsCacheable = typeof( ICacheableDto ).IsAssignableFrom( cachedType ); // i.e. cachedType is a cached Dto instead of Entity - will not cache/look up cache

        // This checks entity outputs first only to give a more specific message; the next check
        // rejects every other cached type that is not an ICacheableDto.
        if ( outputIsEntity && !cachedIsCacheable )
        {
            throw new CacheException( $"Cached type {cacheAttribute.CachedType.Name} must implement " +
                $"{nameof( ICacheableDto )} for an output IEnumerable of {nameof( IEntity )} for {nameof( ListInterceptor )}" );
        }
        if ( !cachedIsCacheable )
        {
            throw new CacheException( $"Cached type {cacheAttribute.CachedType.Name} must implement {nameof( ICacheableDto )} for {nameof( ListInterceptor )}." );
        }

        // The Redis attribute supplies the time-to-live and version used by every later cache read
        // and write.
        var databaseAttribute = cachedType.GetDatabaseAttributeByType( DatabaseType.Redis );
        if ( databaseAttribute == null )
        {
            throw new CacheException( $"Cached type {cachedType.Name} must have a {nameof( DatabaseModelPropertiesAttribute )} with {nameof( DatabaseType.Redis )} for {nameof( ListInterceptor )}." );
        }

        // The closed generic method is built once per (cached, output) pair and reused. Under a
        // race GetOrAdd may build it twice, but both results are equivalent.
        var interceptMethodForTypes = _interceptMethodCache.GetOrAdd(
            ( cachedType, outputType ),
            t => _interceptMethodDefinition.MakeGenericMethod( t.CachedType, t.OutputType ) );

        invocation.ReturnValue = interceptMethodForTypes.Invoke( this, [ invocation, cacheAttribute, databaseAttribute, cancellationToken ] );
    }

    /// <summary>
    /// The returned object becomes the proxy's return value, so its type must match the intercepted
    /// method's declared Task type. IReadOnlyList&lt;&gt; selects the read-only shape, and every
    /// other output type selects the List shape.
    /// </summary>
    private object InterceptMethodWrapper<TCached, TOutput>( IInvocation invocation, CacheableMethodAttribute cacheAttribute, DatabaseModelPropertiesAttribute databaseModelProperties, CancellationToken cancellationToken )
        where TCached : ICacheableDto
        where TOutput : class
    {
        if ( cacheAttribute.OutputType.IsGenericType && cacheAttribute.OutputType.GetGenericTypeDefinition() == typeof( IReadOnlyList<> ) )
        {
            return InterceptMethodAsReadOnlyList<TCached, TOutput>( invocation, cacheAttribute, databaseModelProperties, cancellationToken );
        }
        else
        {
            return InterceptMethodAsList<TCached, TOutput>( invocation, cacheAttribute, databaseModelProperties, cancellationToken );
        }
    }

    private async Task<IReadOnlyList<TOutput>> InterceptMethodAsReadOnlyList<TCached, TOutput>( IInvocation invocation, CacheableMethodAttribute cacheAttribute, DatabaseModelPropertiesAttribute databaseModelProperties, CancellationToken cancellationToken )
        where TCached : ICacheableDto
        where TOutput : class
    {
        var results = await InterceptMethod<TCached, TOutput>( invocation, cacheAttribute, databaseModelProperties, cancellationToken );
        // Materialises the sequence and wraps it in a ReadOnlyCollection, which satisfies
        // IReadOnlyList<TOutput>.
        return results.ToList().AsReadOnly();
    }

    private async Task<List<TOutput>> InterceptMethodAsList<TCached, TOutput>( IInvocation invocation, CacheableMethodAttribute cacheAttribute, DatabaseModelPropertiesAttribute databaseModelProperties, CancellationToken cancellationToken )
        where TCached : ICacheableDto
        where TOutput : class
    {
        var results = await InterceptMethod<TCached, TOutput>( invocation, cacheAttribute, databaseModelProperties, cancellationToken );
        return results.ToList();
    }

    private async Task<IEnumerable<TOutput>> InterceptMethod<TCached, TOutput>( IInvocation invocation, CacheableMethodAttribute cacheAttribute, DatabaseModelPropertiesAttribute databaseModelProperties, CancellationToken cancellationToken )
        where TCached : ICacheableDto
        where TOutput : class
    {
        // 1. Check Memory Cache (ChangeTracker)
        if ( typeof( IEntity ).IsAssignableFrom( typeof( TOutput ) ) )
        {
            // A null result means the change tracker has no answer for this call, and the lookup
            // falls through to the cache.
            var items = await GetListFromChangeTracker<TOutput>( invocation );
            if ( items != null )
            {
                LogTimer( invocation, SourceType.ChangeTracker );

                return items;
            }
        }

        // Capture proceed info once
        var proceed = invocation.CaptureProceedInfo();

        // The context is shared by CheckCache and FetchFromDatabaseAndCache. CheckCache sets its
        // CacheKey, and the fetch writes back only when that key exists.
        var context = new ListCacheContext<TCached, TOutput>( invocation, cacheAttribute, databaseModelProperties, proceed );

        if ( typeof( IEntity ).IsAssignableFrom( typeof( TOutput ) ) )
        {
            return await ExecuteWithCircuitBreakerAsync(
                ct => CheckCache<TCached, TOutput>( context, ct ),
                ct => FetchFromDatabaseAndCache<TCached, TOutput>( context, ct ),
                invocation,
                _options.CircuitBreaker.CacheOperationTimeoutMilliseconds,
                cancellationToken,
                // Callback to track entities, ONLY called if circuit is closed.
                items =>
                {
                    foreach ( var item in items ) _changeTracker.Track( item );
                } );
        }
        else
        {
            // For DTOs, use hedging if configured AND not open
            return await ExecuteWithCircuitBreakerAndHedgedReadAsync(
                ct => CheckCache<TCached, TOutput>( context, ct ),
                ct => FetchFromDatabaseAndCache<TCached, TOutput>( context, ct ),
                invocation,
                _options.CircuitBreaker.HedgeDelayMilliseconds,
                _options.CircuitBreaker.CacheOperationTimeoutMilliseconds,
                cancellationToken );
        }
    }

    private async Task<IEnumerable<TOutput>?> CheckCache<TCached, TOutput>( ListCacheContext<TCached, TOutput> context, CancellationToken cancellationToken )
        where TCached : ICacheableDto
        where TOutput : class
    {
        // 2. Generate Key
        context.CacheKey = await _cacheKeyService.GenerateKeyAsync( context.CacheAttribute.Key, context.Invocation.Arguments, typeof( TCached ), cancellationToken );

        // 3. Check Cache
        var cachedItems = await GetListFromCache<TCached>(
            context.CacheKey,
            context.CacheAttribute,
            context.DatabaseModelProperties,
            cancellationToken );

        if ( cachedItems != null )
        {
            IEnumerable<TOutput>? outputItems;
            if ( typeof( IEntity ).IsAssignableFrom( typeof( TOutput ) ) )
            {
                // Reconstruct Entities from DTOs
                outputItems = cachedItems.Select( ci => (TOutput)Activator.CreateInstance( typeof( TOutput ), ci )! )
                                        .ToList();
            }
            else
            {
                // This is a reference conversion, so it yields null when the cached items cannot
                // be viewed as IEnumerable<TOutput>.
                outputItems = cachedItems as IEnumerable<TOutput>;
            }

            LogTimer( context.Invocation, SourceType.Cache );
            return outputItems;
        }

        return null;
    }

    private async Task<IEnumerable<TOutput>> FetchFromDatabaseAndCache<TCached, TOutput>( ListCacheContext<TCached, TOutput> context, CancellationToken cancellationToken )
        where TCached : ICacheableDto
        where TOutput : class
    {
        // Fetch from DB using the cached Proceed info
        var results = await GetListFromDatabase<TOutput>( context.Proceed, context.Invocation, context.CacheAttribute, cancellationToken );

        // Write to Cache (Best Effort)
        if ( results != null && context.CacheKey != null )
        {
            try
            {
                if ( typeof( IEntity ).IsAssignableFrom( typeof( TOutput ) ) )
                {
                    // The dynamic cast lets the runtime infer TDto from the IDtoable<TDto>
                    // interface the results implement. If the entities do not implement it, the
                    // binder throws and the catch below logs it.
                    await AddEntitiesToCache(
                            ( dynamic )results,
                            context.CacheKey!,
                            context.CacheAttribute,
                            context.DatabaseModelProperties,
                            CancellationToken.None ); // Note: Using non-cancelled token intentionally
                }
                else
                {
                    // For DTO outputs, the items returned by the database are expected to already
                    // be TCached instances.
                    await AddToCache<TCached>(
                            ( results as IEnumerable<TCached> )!,
                            context.CacheKey!,
                            context.CacheAttribute,
                            context.DatabaseModelProperties,
                            CancellationToken.None );
                }
            }
            catch ( Exception ex )
            {
                // A failed write is logged only, so the caller still receives the database
                // results.
                Logger.Warning( ex, "ListInterceptor: Failed to write to cache for key {CacheKey}", context.CacheKey );
            }
        }
        LogTimer( context.Invocation, SourceType.Database );
        return results!;
    }

    #region cache functions


    /// <summary>
    /// Returns null to signal a miss. Hash-set reads are keyed by the attribute's DtoKey and
    /// checked against the model version, while plain lists are deserialized whole.
    /// </summary>
    private async Task<IEnumerable<TCached>?> GetListFromCache<TCached>( string cacheKey, CacheableMethodAttribute cacheAttribute, DatabaseModelPropertiesAttribute databaseModelProperties, CancellationToken cancellationToken )
        where TCached : ICacheableDto
    {
        IEnumerable<TCached>? cachedItems = null;
        if ( cacheAttribute.IsHashset )
        {
            // Use optimized hashset batch retrieval
            var items = await CacheDatabase.GetHashSet( cacheKey, databaseModelProperties.GetTimeToLive() )
                                            .GetDtoListAsync<TCached>( cacheAttribute.DtoKey, databaseModelProperties.GetVersion(), cancellationToken );
            // A null result from the hash set stays null and is treated as a miss.
            cachedItems = items?.ToList();
        }
        else
        {
            var list = CacheDatabase.GetList( cacheKey, databaseModelProperties.GetTimeToLive() );
            // A zero-length list counts as a miss. An empty database result written to a plain
            // list is therefore fetched from the database again on every call.
            if ( await list.GetLengthAsync() != 0L )
            {
                cachedItems = await list.DeserializeAllAsync<TCached>( cancellationToken );
            }
        }
        return cachedItems;
    }

    private async Task<IEnumerable<TOutput>?> GetListFromDatabase<TOutput>(
        IInvocationProceedInfo proceed,
        IInvocation invocation,
        CacheableMethodAttribute cacheAttribute,
        CancellationToken cancellationToken )
    {
        // Proceed with cached metadata - safe in parallel
        cancellationToken.ThrowIfCancellationRequested();

        // Inject cancellation token if present
        var tokenIndex = Array.FindIndex( invocation.Arguments, a => a is CancellationToken );
        if ( tokenIndex != -1 )
        {
            invocation.Arguments[ tokenIndex ] = cancellationToken;
        }

        // Proceed stores the real method's Task in invocation.ReturnValue, which is why the result
        // is read back from there straight afterwards.
        proceed.Invoke(); // Executes invocation.ReturnValue = actual_method_call

        // Handle generic Task<T>
        IEnumerable<TOutput?>? result = null;
        if ( cacheAttribute.OutputType.IsGenericType && cacheAttribute.OutputType.GetGenericTypeDefinition() == typeof( IReadOnlyList<> ) )
        {
            // The nullable annotation does not change the runtime type, so this cast succeeds on
            // the method's Task<IReadOnlyList<TOutput>>. It fails if the declared return type
            // differs.
            result = await ( Task<IReadOnlyList<TOutput?>> )invocation.ReturnValue;
        }
        else
        {
            result = await ( Task<List<TOutput?>> )invocation.ReturnValue;
        }

        return result;
    }

    private async Task AddEntitiesToCache<TDto>(
        IEnumerable<IDtoable<TDto>> dtoableItems,
        string cacheKey,
        CacheableMethodAttribute cacheAttribute,
        DatabaseModelPropertiesAttribute databaseModelProperties,
        CancellationToken cancellationToken )
        where TDto : Dto<TDto>, ICacheableDto
    {
        // Each entity is converted to its DTO and typed as ICacheableDto, so AddToCache runs with
        // ICacheableDto as its type argument.
        var itemsToCache = dtoableItems.Select( oi => ( ICacheableDto )oi.CreateDto() ).ToList();
        await AddToCache( itemsToCache, cacheKey, cacheAttribute, databaseModelProperties, cancellationToken );
    }

    private async Task AddToCache<TCached>(
        IEnumerable<TCached> itemsToCache,
        string cacheKey,
        CacheableMethodAttribute cacheAttribute,
        DatabaseModelPropertiesAttribute databaseModelProperties,
        CancellationToken cancellationToken )
        where TCached : ICacheableDto
    {
        if ( cacheAttribute.IsHashset )
        {
            // Use optimized hashset batch setting
            await CacheDatabase.GetHashSet( cacheKey, databaseModelProperties.GetTimeToLive() )
                                .SetDtoListAsync( cacheAttribute.DtoKey, itemsToCache, cancellationToken );
        }
        else
        {
            // Use list batch operations
            ICacheList list = CacheDatabase.GetList( cacheKey, databaseModelProperties.GetTimeToLive() );
            // The list is cleared first so it holds only this result, rather than new items
            // appended after stale entries.
            await list.ClearAsync();
            await list.SerializeAddAsync( itemsToCache );
        }
    }
    #endregion
}
