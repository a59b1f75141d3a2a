using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Weltetor.Wildcat.Shared.Cache.Attributes;
using Weltetor.Wildcat.Shared.Cache.Resilience;
using Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Databases.Redis;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.Extensions;
using Castle.DynamicProxy;
using RedisExtensions = Weltetor.Wildcat.Shared.Databases.Redis.RedisExtensions;

namespace Weltetor.Wildcat.Shared.Cache.Interceptors;

/// <summary>
///     The <see cref="BaseInterceptor" /> class is used to cache entities
///     before returning them from a fetch/get request.
/// </summary>
public abstract class BaseInterceptor
{
    /// <summary>
    ///     The <see cref="_circuitBreaker" /> monitors Redis health and opens after failures.
    /// </summary>
    private readonly CircuitBreaker _circuitBreaker;

    /// <summary>
    ///     Cached value of Logger.IsEnabled(Debug) to avoid repeated checks on hot paths.
    ///     Safe to cache because Serilog LoggingLevelSwitch doesn't change at runtime.
    /// </summary>
    private readonly bool _willLogDebug;

    /// <summary>
    /// </summary>
    /// <param name="logger"></param>
    /// <param name="cacheDatabase"></param>
    protected BaseInterceptor(
        Serilog.ILogger logger,
        ICacheDatabase cacheDatabase,
        CircuitBreaker circuitBreaker)
    {
        CacheDatabase = cacheDatabase;
        Logger = logger;
        _circuitBreaker = circuitBreaker;
        // The debug check is read once at construction, so a level raised later at runtime will
        // not enable these debug messages.
        _willLogDebug = Logger.IsEnabled(Serilog.Events.LogEventLevel.Debug);
    }

    /// <summary>
    ///     The <see cref="CacheDatabase" /> property is the database that the defined IRepository uses.
    /// </summary>
    protected readonly ICacheDatabase CacheDatabase;

    /// <summary>
    ///     Logger instance shared by all derived interceptors.
    /// </summary>
    protected readonly Serilog.ILogger Logger;

    /// <summary>
    ///     The <see cref="ExecuteWithErrorHandling" /> returns the result of <paramref name="call" />.
    /// </summary>
    /// <param name="call"></param>
    /// <param name="invocation"></param>
    protected void ExecuteWithErrorHandling(
        Func<object> call,
        IInvocation invocation
    )
    {
        try
        {
            // Setting ReturnValue before LogTimer means a throw from LogTimer also lands in the
            // catch and runs Proceed, which overwrites the cached result with the real call.
            invocation.ReturnValue = call();
            LogTimer(invocation);
        }
        catch (Exception exception)
        {
            if (_willLogDebug)
            {
                Logger.Debug(
                    "{Interceptor}: {Namespace}.{Method} failed after {TotalMilliseconds} ms",
                    GetType().Name,
                    invocation.TargetType.FullName,
                    invocation.Method.Name,
                    CacheTelemetry.Elapsed()
                );
            }

            Logger.Error(exception, "Cache interceptor threw an error.");
            // Any failure in the cache path falls through to the real method, so the caller still
            // gets a result rather than the exception.
            invocation.Proceed();
        }
    }

    /// <summary>
    ///     Executes a cache operation with circuit breaker protection and hedged reads.
    ///     
    ///     HEDGED READ PATTERN:
    ///     1. Fire cache request immediately
    ///     2. Wait hedgeDelayMilliseconds (fast-path timeout)
    ///     3. If cache responds → return immediately ✅
    ///     4. If cache still pending → also fire fallback and race them
    ///     5. Return whichever completes first
    ///     
    ///     This provides:
    ///     - Fast cache responses (sub-5ms typical)
    ///     - Resilience to transient cache slowness (no hard timeout on cache)
    ///     - Cache can take as long as needed if fallback is slower
    /// </summary>
    /// <typeparam name="T">Return type of the operation</typeparam>
    /// <param name="cacheOperation">Cache operation to attempt (short-circuit on timeout)</param>
    /// <param name="fallbackOperation">Alternative operation if cache fails/times out</param>
    /// <param name="invocation">Method invocation context for logging</param>
    /// <param name="hedgeDelayMilliseconds">Milliseconds to wait before starting fallback (fast-path timeout)</param>
    /// <param name="cancellationToken">Cancellation token</param>
    /// <returns>Result from whichever operation completes first</returns>
    protected async Task<T> ExecuteWithCircuitBreakerAndHedgedReadAsync<T>(
        Func<CancellationToken, Task<T>> cacheOperation,
        Func<CancellationToken, Task<T>> fallbackOperation,
        IInvocation invocation,
        int hedgeDelayMilliseconds,
        int maxCacheMilliseconds,
        CancellationToken cancellationToken,
        Action<T>? onCacheHit = null
    )
    {
        // Check if circuit breaker is open - skip cache attempt
        if (!_circuitBreaker.ShouldAttempt())
        {
            Logger.Warning(
                "{Interceptor}: {Namespace}.{Method} circuit breaker is OPEN (FailureCount={FailureCount}), skipping cache and using fallback",
                GetType().Name,
                invocation.TargetType.FullName,
                invocation.Method.Name,
                _circuitBreaker.FailureCount
            );
            return await fallbackOperation(cancellationToken);
        }

        using var cacheCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        using var fallbackCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        // Marks fallback failures so the handler below does not count them against the cache.
        var fallback = new GuardedFallback<T>(fallbackOperation);
        try
        {
            // Fire cache request immediately (non-blocking)
            var cacheTask = cacheOperation(cacheCts.Token);

            // Both delays observe only the caller's token, not cacheCts, so cancelling the cache
            // task leaves them running until they expire or the caller cancels.
            Task hedgeDelayTask = Task.Delay(hedgeDelayMilliseconds, cancellationToken);
            Task maxTimeoutTask = Task.Delay(maxCacheMilliseconds, cancellationToken);

            // Wait for either: cache to respond OR hedge delay to expire
            var firstTask = await Task.WhenAny(cacheTask, hedgeDelayTask);

            // Case 1: Cache responded within fast-path window
            if (firstTask == cacheTask)
            {
                var cacheResult = await cacheTask;
                // No fallback is running yet, so HandleCacheResult starts one only on a miss or
                // when onCacheHit throws.
                return await HandleCacheResult<T>(cacheResult, fallback.Run, fallbackCts, invocation, hadHedgeDelay: false, fallbackTask: null, onCacheHit: onCacheHit);
            }

            // Case 2: Cache was slow - race cache, fallback and hard timeout
            Task<T> fallbackTask = fallback.Run(fallbackCts.Token);

            // Both delays were started before the first wait, so maxCacheMilliseconds counts from
            // when the cache call began, not from when the fallback started. Example: hedge 5 and
            // max 50 give the cache 45 more ms against the fallback after the hedge fires. If
            // maxCacheMilliseconds is not above hedgeDelayMilliseconds, the timeout is already
            // complete here and can win at once.
            var winner = await Task.WhenAny(cacheTask, fallbackTask, maxTimeoutTask);
            double elapsedMs = CacheTelemetry.Elapsed();

            // Hard timeout reached - cache never responded
            if (winner == maxTimeoutTask)
            {
                // The cache task is abandoned here, not awaited; the observer below only logs
                // faults, so a late successful result is discarded.
                cacheCts.Cancel();  // Cancel the pending cache task
                
                // Background observer logs the outcome of the cancelled task
                _ = cacheTask.ContinueWith(
                    t => Logger.Warning(
                        t.Exception?.GetBaseException(),
                        "{Interceptor}: Abandoned cache task faulted after hedged read timeout",
                        GetType().Name
                    ),
                    CancellationToken.None,
                    TaskContinuationOptions.OnlyOnFaulted,
                    TaskScheduler.Default
                );

                _circuitBreaker.RecordCacheOperation("timeout", elapsedMs);
                _circuitBreaker.RecordCacheError("timeout");
                _circuitBreaker.RecordFailure();
                // State is read after RecordFailure so the message shows whether this timeout is
                // the one that opened the circuit.
                string circuitInfo = _circuitBreaker.State == CircuitState.Open
                    ? $", circuit breaker OPENED (FailureCount={_circuitBreaker.FailureCount})"
                    : $" (FailureCount={_circuitBreaker.FailureCount})";

                Logger.Warning(
                    "{Interceptor}: {Namespace}.{Method} hedged read TIMEOUT after {ElapsedMilliseconds} ms{CircuitInfo}",
                    GetType().Name,
                    invocation.TargetType.FullName,
                    invocation.Method.Name,
                    elapsedMs,
                    circuitInfo
                );

                // Wait for the fallback that was already started
                try
                {
                    // The fallback started at the hedge point is awaited first so the database
                    // call already in flight is reused rather than duplicated.
                    return await fallbackTask;
                }
                catch
                {
                    // Fallback failed - cancel it and run the fallback once more
                    fallbackCts.Cancel();  // Cancel the pending fallback task
                    // The retry gets the caller's token rather than fallbackCts, because
                    // fallbackCts has just been cancelled and would abort the new call at once.
                    return await fallback.Run(cancellationToken);
                }
            }

            // Case 2a: Cache came back slowly but successfully
            if (winner == cacheTask)
            {
                var cacheResult = await cacheTask;
                // The fallback is already in flight here; HandleCacheResult awaits it on a miss or
                // callback failure and cancels it on a clean hit.
                return await HandleCacheResult<T>(cacheResult, fallback.Run, fallbackCts, invocation, hadHedgeDelay: true, fallbackTask: fallbackTask, onCacheHit: onCacheHit);
            }

            // Case 2b: Fallback won the race - cancel the abandoned cache task
            cacheCts.Cancel();  // Cancel the pending cache task
            
            // Background observer logs the outcome of the cancelled cache task
            _ = cacheTask.ContinueWith(
                t => Logger.Warning(
                    t.Exception?.GetBaseException(),
                    "{Interceptor}: Abandoned cache task faulted after fallback won hedge race",
                    GetType().Name
                ),
                CancellationToken.None,
                TaskContinuationOptions.OnlyOnFaulted,
                TaskScheduler.Default
            );

            // Losing the hedge race is recorded as an operation but not as a failure, so a merely
            // slow cache does not trip the breaker on this path.
            _circuitBreaker.RecordCacheOperation("hedge_lost", elapsedMs);

            // An exception from the fallback here is not handled by the general handler below and
            // propagates to the caller.
            var fallbackResult = await fallbackTask;
            Logger.Warning(
                "{Interceptor}: {Namespace}.{Method} hedged read: fallback won in {ElapsedMilliseconds} ms (cache slower than {HedgeDelay} ms)",
                GetType().Name,
                invocation.TargetType.FullName,
                invocation.Method.Name,
                elapsedMs,
                hedgeDelayMilliseconds
            );
            return fallbackResult;
        }
        catch (OperationCanceledException exception)
        {
            // This is reached when the caller's token is cancelled or an awaited task throws a
            // cancellation; it is not counted as a breaker failure, and the fallback still
            // receives the caller's token, so it may throw at once when the caller cancelled.
            double elapsedMs = CacheTelemetry.Elapsed();
            _circuitBreaker.RecordCacheOperation("cancelled", elapsedMs);
            _circuitBreaker.RecordCacheError("cancelled");
            Logger.Warning(
                exception,
                "{Interceptor}: {Namespace}.{Method} hedged read cancelled",
                GetType().Name,
                invocation.TargetType.FullName,
                invocation.Method.Name
            );
            cacheCts.Cancel();
            fallbackCts.Cancel();
            // An exception thrown by the fallback inside this handler is not caught here and
            // propagates to the caller.
            return await fallbackOperation(cancellationToken);
        }
        catch (Exception exception) when (!fallback.Threw)
        {
            double elapsedMs = CacheTelemetry.Elapsed();
            _circuitBreaker.RecordCacheOperation("error", elapsedMs);
            // Any non-cancellation exception from the cache path is counted as a cache failure
            // and may open the breaker; a fallback exception propagates to the caller.
            _circuitBreaker.RecordCacheError(ClassifyError(exception));
            _circuitBreaker.RecordFailure();
            Logger.Error(
                exception,
                "{Interceptor}: {Namespace}.{Method} hedged read failed after {ElapsedMilliseconds} ms (FailureCount={FailureCount})",
                GetType().Name,
                invocation.TargetType.FullName,
                invocation.Method.Name,
                elapsedMs,
                _circuitBreaker.FailureCount
            );
            cacheCts.Cancel();
            fallbackCts.Cancel();
            return await fallbackOperation(cancellationToken);
        }
    }

    /// <summary>
    ///     Executes a cache operation with circuit breaker protection and timeout.
    ///     If the circuit is open, skips the cache attempt and goes straight to fallback.
    ///     If the cache times out, falls back to the provided fallback operation.
    ///     Controls the latency and error storm effects of a single one-request operation going astray.
    ///     It short-circuits slow cache calls (by cancelling a pending cache operation) and falls back to the database,
    ///     and trips a circuit breaker when a given number of failures occur on the cache (like Redis or Memcached), because in such a scenario
    ///     the operation may hang for rather long, and the system will start hoarding retries and similar operations will be
    ///     queued on it, up until it dies due to the exhaustion of resources (like Head Of Line blocking).
    /// </summary>
    /// <typeparam name="T">Return type of the operation</typeparam>
    /// <param name="cacheOperation">Cache operation to attempt (will timeout after <paramref name="maxCacheMilliseconds" />)</param>
    /// <param name="fallbackOperation">Alternative operation if cache fails/times out (e.g., database)</param>
    /// <param name="invocation">Method invocation context for logging</param>
    /// <param name="maxCacheMilliseconds">Maximum time to wait for the cache</param>
    /// <param name="cancellationToken">Cancellation token</param>
    /// <returns>Result from cache or fallback operation</returns>
    protected async Task<T> ExecuteWithCircuitBreakerAsync<T>(
        Func<CancellationToken, Task<T>> cacheOperation,
        Func<CancellationToken, Task<T>> fallbackOperation,
        IInvocation invocation,
        int maxCacheMilliseconds,
        CancellationToken cancellationToken,
        Action<T>? onCacheHit = null
    )
    {
        // Check if circuit breaker is open - skip cache attempt
        if (!_circuitBreaker.ShouldAttempt())
        {
            Logger.Warning(
                "{Interceptor}: {Namespace}.{Method} circuit breaker is OPEN (FailureCount={FailureCount}), skipping cache and using fallback",
                GetType().Name,
                invocation.TargetType.FullName,
                invocation.Method.Name,
                _circuitBreaker.FailureCount
            );
            return await fallbackOperation(cancellationToken);
        }

        using var cacheCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        // Marks fallback failures so the handler below does not count them against the cache.
        var fallback = new GuardedFallback<T>(fallbackOperation);
        try
        {
            // Race cache operation against a hard limit like 50ms.
            Task<T> cacheTask = cacheOperation(cacheCts.Token);
            // Unlike the hedged path, no database call starts until the cache has missed, failed,
            // or run past maxCacheMilliseconds, so a slow cache adds its full wait to the latency.
            Task timeoutTask = Task.Delay(maxCacheMilliseconds, cancellationToken);

            Task completedTask = await Task.WhenAny(cacheTask, timeoutTask);
            double elapsedMs = CacheTelemetry.Elapsed();

            // Case 1: Cache responded within timeout
            if (completedTask == cacheTask)
            {
                var cacheResult = await cacheTask;
                // A null result counts as a miss but still as a success for the breaker: the cache
                // answered, so a half-open probe closes the circuit.
                _circuitBreaker.RecordCacheOperation(cacheResult == null ? "miss" : "hit", elapsedMs);
                // State is read before RecordSuccess because RecordSuccess can change it, and the
                // log below only wants to report a half-open to closed transition.
                bool wasHalfOpen = _circuitBreaker.State == CircuitState.HalfOpen;
                _circuitBreaker.RecordSuccess();

                if (wasHalfOpen)
                {
                    Logger.Information(
                        "{Interceptor}: {Namespace}.{Method} circuit breaker CLOSED after {CacheResult} probe (took {ElapsedMilliseconds} ms)",
                        GetType().Name,
                        invocation.TargetType.FullName,
                        invocation.Method.Name,
                        cacheResult == null ? "cache miss" : "successful",
                        elapsedMs
                    );
                }

                if (cacheResult == null)
                {
                    // Cache miss - use fallback
                    if (_willLogDebug)
                    {
                        Logger.Debug(
                            "{Interceptor}: {Namespace}.{Method} cache miss, using fallback",
                            GetType().Name,
                            invocation.TargetType.FullName,
                            invocation.Method.Name
                        );
                    }

                    return await fallback.Run(cancellationToken);
                }

                // Apply the caller's cache-hit fix-up. When it throws we fall back to a fresh
                // database read instead of handing back an un-adopted cache result.
                if (!TryInvokeOnCacheHit(onCacheHit, cacheResult, invocation))
                {
                    if (_willLogDebug)
                    {
                        Logger.Debug(
                            "{Interceptor}: {Namespace}.{Method} onCacheHit failed; running the fallback",
                            GetType().Name,
                            invocation.TargetType.FullName,
                            invocation.Method.Name
                        );
                    }

                    return await fallback.Run(cancellationToken);
                }

                return cacheResult;
            }

            // Case 2: Cache timeout - cancel and use fallback
            cacheCts.Cancel();  // Cancel the pending cache task
            
            // Background observer logs the outcome of the cancelled cache task
            _ = cacheTask.ContinueWith(
                t => Logger.Warning(
                    t.Exception?.GetBaseException(),
                    "{Interceptor}: Abandoned cache task faulted after timeout",
                    GetType().Name
                ),
                CancellationToken.None,
                TaskContinuationOptions.OnlyOnFaulted,
                TaskScheduler.Default
            );

            // A timeout counts as a failure even though the cache may still answer later; repeated
            // timeouts are what open the circuit.
            _circuitBreaker.RecordCacheOperation("timeout", elapsedMs);
            _circuitBreaker.RecordCacheError("timeout");
            _circuitBreaker.RecordFailure();
            string circuitInfo = _circuitBreaker.State == CircuitState.Open
                ? $", circuit breaker OPENED (FailureCount={_circuitBreaker.FailureCount})"
                : $" (FailureCount={_circuitBreaker.FailureCount})";

            Logger.Warning(
                "{Interceptor}: {Namespace}.{Method} cache TIMEOUT after {ElapsedMilliseconds} ms, falling back to database{CircuitInfo}",
                GetType().Name,
                invocation.TargetType.FullName,
                invocation.Method.Name,
                elapsedMs,
                circuitInfo
            );

            return await fallback.Run(cancellationToken);
        }
        catch (OperationCanceledException exception)
        {
            double elapsedMs = CacheTelemetry.Elapsed();
            _circuitBreaker.RecordCacheOperation("cancelled", elapsedMs);
            _circuitBreaker.RecordCacheError("cancelled");
            Logger.Warning(
                exception,
                "{Interceptor}: {Namespace}.{Method} cache operation cancelled",
                GetType().Name,
                invocation.TargetType.FullName,
                invocation.Method.Name
            );
            cacheCts.Cancel();
            // Cancellation is not recorded as a breaker failure, so a caller giving up does not
            // count against Redis health.
            return await fallbackOperation(cancellationToken);
        }
        catch (Exception exception) when (!fallback.Threw)
        {
            double elapsedMs = CacheTelemetry.Elapsed();
            _circuitBreaker.RecordCacheOperation("error", elapsedMs);
            _circuitBreaker.RecordCacheError(ClassifyError(exception));
            _circuitBreaker.RecordFailure();
            Logger.Error(
                exception,
                "{Interceptor}: {Namespace}.{Method} cache operation failed after {ElapsedMilliseconds} ms (FailureCount={FailureCount})",
                GetType().Name,
                invocation.TargetType.FullName,
                invocation.Method.Name,
                elapsedMs,
                _circuitBreaker.FailureCount
            );
            cacheCts.Cancel();
            return await fallbackOperation(cancellationToken);
        }
    }

    /// <summary>
    ///     The <see cref="GetCacheMethodAttribute" /> returns the <see cref="CacheableMethodAttribute" />
    ///     present on the invoked method.
    /// </summary>
    /// <param name="invocation"></param>
    /// <returns></returns>
    protected CacheableMethodAttribute? GetCacheMethodAttribute(
        IInvocation invocation
    )
    {
        // MethodInvocationTarget is null when there is no target method, such as an interface
        // proxy without a target; then the attribute is read from the interface method.
        var method = invocation.MethodInvocationTarget;

        if (method == null)
        {
            method = invocation.Method;
        }

        // Inherited attributes are included, so an attribute declared on a base method also
        // applies.
        return Attribute.GetCustomAttribute(
                method,
                typeof(CacheableMethodAttribute),
                true
            )
            as CacheableMethodAttribute;
    }

    /// <summary>
    ///     The <see cref="GetFromCache" /> returns the deserialized entity from
    ///     the defined <see cref="IRepository" /> <see cref="CacheDatabase" />.
    /// </summary>
    /// <param name="cacheKey"></param>
    /// <param name="cacheAttribute"></param>
    /// <param name="databaseModelProperties"></param>
    /// <param name="cancellationToken"></param>
    /// <typeparam name="TCached"></typeparam>
    /// <returns></returns>
    protected virtual async Task<TCached?> GetFromCache<TCached>(
        string cacheKey,
        CacheableMethodAttribute cacheAttribute,
        DatabaseModelPropertiesAttribute databaseModelProperties,
        CancellationToken cancellationToken
    ) where TCached : ICacheableDto
    {
        TCached? cachedItem;

        // Hash-set entries are read by cacheAttribute.DtoKey but written under CachedType.Name in
        // AddToCache, so both must name the same field for a write to be found again.
        if (cacheAttribute.IsHashset)
        {
            cachedItem = await CacheDatabase.GetHashSet(
                    cacheKey,
                    databaseModelProperties.GetTimeToLive()
                )
                .GetDtoValueAsync<TCached>(
                    cacheAttribute.DtoKey,
                    databaseModelProperties.GetVersion(),
                    cancellationToken
                );
        }
        else
        {
            // Only the hash-set path passes the cancellation token and the time to live; this read
            // uses the key and version alone.
            cachedItem = await CacheDatabase.GetDtoAsync<TCached>(
                cacheKey, databaseModelProperties.GetVersion()
            );
        }

        return cachedItem;
    }

    /// <summary>
    ///     The <see cref="GetFromDatabase{TOutput}" /> returns the <see cref="IDbQuery{T}" />
    ///     generated from executing the <see cref="IInvocation" />.
    /// </summary>
    /// <param name="proceed"></param>
    /// <param name="invocation"></param>
    /// <param name="cancellationToken"></param>
    /// <typeparam name="TOutput"></typeparam>
    /// <returns></returns>
    protected virtual async Task<TOutput> GetFromDatabase<TOutput>(
        IInvocationProceedInfo proceed,
        IInvocation invocation,
        CancellationToken cancellationToken
    )
    {
        cancellationToken.ThrowIfCancellationRequested();
        // The token in the invocation's arguments is replaced so the proceeded repository call
        // observes the hedge/fallback token rather than the caller's original one.
        var cancelTokenArgIndex = Array.FindIndex(
            invocation.Arguments,
            (a) => a is CancellationToken
        );
        if (cancelTokenArgIndex != -1)
        {
            invocation.Arguments[cancelTokenArgIndex] = cancellationToken;
        }

        // Proceed fills ReturnValue, which is cast to Task<TOutput>; a method returning any other
        // type throws InvalidCastException here.
        proceed.Invoke();
        return await ( Task<TOutput> ) invocation.ReturnValue!;
    }

    /// <summary>
    ///     The <see cref="AddToCache{TDto}" /> adds the given <see cref="IDbEntity{T}" />
    ///     to the defined <see cref="CacheDatabase" />.
    /// </summary>
    /// <param name="itemToCache"></param>
    /// <param name="cacheKey"></param>
    /// <param name="cacheAttribute"></param>
    /// <param name="databaseModelProperties"></param>
    /// <param name="cancellationToken"></param>
    /// <typeparam name="TDto"></typeparam>
    protected virtual async Task AddToCache<TDto>(
        IDtoable<TDto> dtoableItem,
        string cacheKey,
        CacheableMethodAttribute cacheAttribute,
        DatabaseModelPropertiesAttribute databaseModelProperties,
        CancellationToken cancellationToken
    ) where TDto : Dto<TDto>, ICacheableDto
    {
        var itemToCache = ( ICacheableDto )dtoableItem.CreateDto();

        await AddToCache(
            itemToCache,
            cacheKey,
            cacheAttribute,
            databaseModelProperties,
            cancellationToken
        );
    }

    /// <summary>
    ///     The <see cref="AddToCache" /> adds the given DTO to the defined <see cref="CacheDatabase" />.
    /// </summary>
    /// <param name="itemToCache"></param>
    /// <param name="cacheKey"></param>
    /// <param name="cacheAttribute"></param>
    /// <param name="databaseModelProperties"></param>
    /// <param name="cancellationToken"></param>
    protected virtual async Task AddToCache(
        ICacheableDto itemToCache,
        string cacheKey,
        CacheableMethodAttribute cacheAttribute,
        DatabaseModelPropertiesAttribute databaseModelProperties,
        CancellationToken cancellationToken
    )
    {
        // Circuit breaker: skip cache writes when circuit is open
        if (!_circuitBreaker.ShouldAttempt())
        {
            // Writes are skipped rather than queued while the circuit is open, so the entry stays
            // uncached until a later read repopulates it.
            Logger.Warning("{CacheKey} not cached due to circuit breaker", cacheKey);
            return;
        }

        if (cacheAttribute.IsHashset)
        {
            await CacheDatabase.GetHashSet(
                    cacheKey,
                    databaseModelProperties.GetTimeToLive()
                )
                .SetDtoValueAsync(
                    cacheAttribute.CachedType.Name,
                    itemToCache,
                    cancellationToken
                );
        }
        else
        {
            // The final argument is passed as true; its meaning is defined by SetDtoAsync.
            await CacheDatabase.SetDtoAsync(
                cacheKey,
                itemToCache,
                databaseModelProperties.GetTimeToLive(),
                true
            );
        }
    }

    /// <summary>
    ///     The <see cref="GetListFromChangeTracker{TDto}" /> is an excellent method to use when persisting to
    ///     the database.
    ///     It re-invokes the called method, making <c>useLocal</c> <see langword="true" />,
    ///     The change tracker is where the data was saved to locally, so get it from the change tracker,
    ///     then re-add it back to the cache.
    /// </summary>
    /// <param name="invocation"></param>
    /// <typeparam name="TOutput"></typeparam>
    /// <returns></returns>
    protected Task<List<TOutput>?> GetListFromChangeTracker<TOutput>(
        IInvocation invocation
    )
    {
        return ( Task<List<TOutput>?> )GetFromChangeTracker(
                invocation
            )!;
    }

    /// <summary>
    ///     The <see cref="GetFromChangeTracker{TOutput}" /> is an excellent method to use when persisting to
    ///     the database.
    ///     It re-invokes the called method, making <c>useLocal</c> <see langword="true" />,
    ///     The change tracker is where the data was saved to locally, so get it from the change tracker,
    ///     then re-add it back to the cache.
    /// </summary>
    /// <param name="invocation"></param>
    /// <typeparam name="TOutput"></typeparam>
    /// <returns></returns>
    protected Task<TOutput?> GetFromChangeTracker<TOutput>(IInvocation invocation)
    {
        return ( Task<TOutput?> )GetFromChangeTracker(
                invocation
            )!;
    }

    /// <summary>
    ///     The <see cref="LogTimer" /> logs to console the invocation being performed
    ///     and how long the invocation took, in milliseconds.
    /// </summary>
    /// <param name="invocation"></param>
    /// <param name="sourceType"></param>
    protected void LogTimer(
        IInvocation invocation,
        SourceType sourceType = SourceType.Cache
    )
    {
        // Telemetry is recorded even when debug logging is off; only the log line is skipped.
        double elapsedMs = CacheTelemetry.Record(GetType().Name, sourceType);
        if (!_willLogDebug)
        {
            return;
        }

        string source = sourceType.GetDisplayName();
        Logger.Debug(
            "{Interceptor}: {Namespace}.{Method} {Source} took {TotalMilliseconds} ms.",
            GetType().Name,
            invocation.TargetType.FullName,
            invocation.Method.Name,
            source,
            elapsedMs
        );
    }

    /// <summary>
    ///     Classifies an exception into one of the <c>ExceptionCount</c> buckets.
    /// </summary>
    private static string ClassifyError(Exception ex) => ex switch
    {
        StackExchange.Redis.RedisTimeoutException => "timeout",
        StackExchange.Redis.RedisConnectionException => "connection",
        TimeoutException => "timeout",
        OperationCanceledException => "cancelled",
        _ => "other"
    };

    /// <summary>
    ///     The <see cref="GetFromChangeTracker" /> prepares the change tracker
    ///     to not apply model changes,
    ///     then re-invokes the method to regain the fresh objects.
    /// </summary>
    /// <param name="invocation"></param>
    /// <returns>An <see cref="object" />.</returns>
    /// <exception cref="CacheException">
    ///     Thrown if the invoked method does not have a <c>useLocal</c>
    ///     argument.
    /// </exception>
    private object? GetFromChangeTracker(IInvocation invocation)
    {
        var useLocalIndex = Array.FindIndex(
            invocation.MethodInvocationTarget.GetParameters(),
            p => p.Name == "useLocal"
        );

        if (useLocalIndex == -1)
        {
            throw new CacheException(
                "useLocal parameter required for repository methods."
            );
        }

        // The arguments are cloned so forcing useLocal does not change the caller's original
        // invocation arguments.
        var newArgs = ( object[] )invocation.Arguments.Clone();

        // Only a boxed bool is overwritten; a useLocal argument of any other type is left as
        // passed.
        if (
            newArgs[useLocalIndex] is bool useLocal
            && useLocal is not true
        )
        {
            // changeTracker must be true to get from memory/change tracker.
            newArgs[useLocalIndex] = true;
        }

        // This calls the method through reflection on the proxy target, not through Proceed, so
        // the interceptor chain is not re-entered.
        return invocation.Method.Invoke(
            invocation.InvocationTarget,
            newArgs
        );
    }

    /// <summary>
    ///     Handles a cache operation's result: returns it if the cache had the item, otherwise
    ///     uses the fallback.
    /// </summary>
    /// <remarks>
    /// <para>Unified cache-hit handling for the hedged circuit-breaker path, so a failing
    /// cache-hit callback is contained the same way regardless of whether the hit came back
    /// within or after the hedge delay.</para>
    /// <para>When <paramref name="onCacheHit" /> is supplied, the cache-hit path invokes it with
    /// the cached result. If it throws, the cache result is discarded and the fallback result
    /// is returned instead, so the caller never receives an un-adopted cache result.</para>
    /// </remarks>
    private async Task<T> HandleCacheResult<T>(
        T? result,
        Func<CancellationToken, Task<T>> fallbackOperation,
        CancellationTokenSource fallbackCts,
        IInvocation invocation,
        bool hadHedgeDelay,
        Task<T>? fallbackTask,
        Action<T>? onCacheHit
    )
    {
        double elapsedMs = CacheTelemetry.Elapsed();

        if (result == null)
        {
            // Cache miss
            _circuitBreaker.RecordCacheOperation("miss", elapsedMs);
            // As elsewhere, state is captured before RecordSuccess so only a real half-open to
            // closed change is logged.
            bool wasHalfOpen = _circuitBreaker.State == CircuitState.HalfOpen;
            _circuitBreaker.RecordSuccess();  // Reset probe flag, clear failures

            if (wasHalfOpen)
            {
                Logger.Information(
                    "{Interceptor}: {Namespace}.{Method} circuit breaker CLOSED after cache miss probe (took {ElapsedMilliseconds} ms)",
                    GetType().Name,
                    invocation.TargetType.FullName,
                    invocation.Method.Name,
                    elapsedMs
                );
            }

            if (hadHedgeDelay && fallbackTask != null)
            {
                // We've been racing - fallback is already in flight
                if (_willLogDebug)
                {
                    Logger.Debug(
                        "{Interceptor}: {Namespace}.{Method} cache miss after hedge delay, waiting for fallback",
                        GetType().Name,
                        invocation.TargetType.FullName,
                        invocation.Method.Name
                    );
                }

                // A miss after the hedge reuses the database call already running, so no second
                // fallback is started.
                return await fallbackTask;
            }

            // Pure short-circuit case - fresh call needed
            if (_willLogDebug)
            {
                Logger.Debug(
                    "{Interceptor}: {Namespace}.{Method} cache miss, using fallback",
                    GetType().Name,
                    invocation.TargetType.FullName,
                    invocation.Method.Name
                );
            }

            // The fresh fallback uses fallbackCts, which is linked to the caller's token and
            // otherwise cancelled only when a hedged fallback loses.
            return await fallbackOperation(fallbackCts.Token);
        }

        // Cache hit!
        _circuitBreaker.RecordCacheOperation("hit", elapsedMs);
        bool halfOpen = _circuitBreaker.State == CircuitState.HalfOpen;
        _circuitBreaker.RecordSuccess();  // Reset probe flag, clear failures

        if (halfOpen)
        {
            Logger.Information(
                "{Interceptor}: {Namespace}.{Method} circuit breaker CLOSED after successful probe (took {ElapsedMilliseconds} ms)",
                GetType().Name,
                invocation.TargetType.FullName,
                invocation.Method.Name,
                elapsedMs
            );
        }

        if (hadHedgeDelay && _willLogDebug)
        {
            Logger.Debug(
                "{Interceptor}: {Namespace}.{Method} hedged read: cache won in {ElapsedMilliseconds} ms",
                GetType().Name,
                invocation.TargetType.FullName,
                invocation.Method.Name,
                elapsedMs
            );
        }

        // Apply the caller's cache-hit fix-up. If it throws we discard the cache result and
        // use the fallback rather than handing back a non-null but un-adopted result.
        if (!TryInvokeOnCacheHit(onCacheHit, result, invocation))
        {
            // Reuse the fallback that is already in flight instead of starting another one.
            if (hadHedgeDelay && fallbackTask != null)
            {
                if (_willLogDebug)
                {
                    Logger.Debug(
                        "{Interceptor}: {Namespace}.{Method} onCacheHit failed; awaiting in-flight hedged fallback (no extra fallback call)",
                        GetType().Name,
                        invocation.TargetType.FullName,
                        invocation.Method.Name
                    );
                }

                // The in-flight fallback is awaited before any cancel, so it is never cancelled on
                // this branch.
                return await fallbackTask;
            }

            if (_willLogDebug)
            {
                Logger.Debug(
                    "{Interceptor}: {Namespace}.{Method} onCacheHit failed; starting fresh fallback call",
                    GetType().Name,
                    invocation.TargetType.FullName,
                    invocation.Method.Name
                );
            }

            return await fallbackOperation(fallbackCts.Token);
        }

        // Cancel the pending fallback to avoid redundant work (hedged read path)
        if (hadHedgeDelay && fallbackTask != null)
        {
            // Cancelling happens only after onCacheHit succeeded, so the fallback is still
            // available if the cached result had to be discarded.
            fallbackCts.Cancel();  // Cancel the pending fallback task

            // Background observer logs the outcome of the cancelled fallback
            _ = fallbackTask.ContinueWith(
                t => Logger.Warning(
                    t.Exception?.GetBaseException(),
                    "{Interceptor}: Abandoned fallback task faulted after cache won hedge race",
                    GetType().Name
                ),
                CancellationToken.None,
                TaskContinuationOptions.OnlyOnFaulted,
                TaskScheduler.Default
            );
        }

        // A cached result is returned only if it is non-null and onCacheHit, when given, completed
        // without throwing.
        return result;
    }

    /// <summary>
    /// Returns true when there is no callback; any exception from the callback is logged and turned
    /// into false so the caller falls back instead of failing.
    /// </summary>
    private bool TryInvokeOnCacheHit<T>(Action<T>? onCacheHit, T result, IInvocation invocation)
    {
        if (onCacheHit == null)
            return true;

        try
        {
            onCacheHit(result);
            return true;
        }
        catch (Exception exception)
        {
            Logger.Warning(exception, "{Interceptor}: {Namespace}.{Method} onCacheHit callback threw; running the fallback", GetType().Name, invocation.TargetType.FullName, invocation.Method.Name);
            return false;
        }
    }

    /// <summary>
    /// Runs the fallback and remembers whether it threw, so a database failure is not counted
    /// against the cache.
    /// </summary>
    private sealed class GuardedFallback<T>(Func<CancellationToken, Task<T>> fallbackOperation)
    {
        public bool Threw { get; private set; }

        public async Task<T> Run(CancellationToken cancellationToken)
        {
            try
            {
                return await fallbackOperation(cancellationToken);
            }
            catch
            {
                Threw = true;
                throw;
            }
        }
    }
}
