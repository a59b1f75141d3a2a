/*
 * Shared base for Castle DynamicProxy cache interceptors. Derived classes run their cache logic
 * through ExecuteWithErrorHandling, which times the call and, if it throws, logs the failure and
 * lets the intercepted method run normally. The other helpers read and write versioned DTOs in the
 * cache database, either as a hash-set field or under a plain key, and forward a call to the real
 * method. GetFromChangeTracker re-invokes the target with its useLocal argument forced to true.
 * The stopwatch is one instance field shared by ExecuteWithErrorHandling and LogTimer, so LogTimer
 * has to run after ExecuteWithErrorHandling.
 */
using System.Diagnostics;
using System.Reflection;
using Weltetor.Wildcat.Shared.Attributes.Cache;
using Weltetor.Wildcat.Shared.Cache;
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.Services.Cache.CacheDatabase;
using Castle.DynamicProxy;
using Serilog;

namespace Weltetor.Wildcat.Shared.Interceptors.Cache;

public abstract class BaseInterceptor
{
    protected readonly ICacheDatabase CacheDatabase;
    private readonly ILogger _logger;

    /// <summary>
    /// A new stopwatch is created on each ExecuteWithErrorHandling call and read by LogTimer. It is
    /// null until the first such call, and overlapping invocations on the same interceptor instance
    /// share it.
    /// </summary>
    private Stopwatch _stopwatch;

    protected BaseInterceptor(ILogger logger, ICacheDatabase cacheDatabase)
    {
        CacheDatabase = cacheDatabase;
        _logger = logger;
    }

    protected void ExecuteWithErrorHandling(Func<object> call, IInvocation invocation)
    {
        try
        {
            _stopwatch = new Stopwatch();
            _stopwatch.Start();
            // The delegate's result becomes the proxy's return value. The stopwatch keeps running
            // so that LogTimer can stop and report it later.
            invocation.ReturnValue = call();
        }
        catch (Exception e)
        {
            // Any exception is logged twice, once at Debug with the target type and method and
            // once at Error with the exception. The real method then proceeds, so the caller still
            // gets a result without the cache.
            _logger.Debug("{Interceptor}: {Namespace}.{Method} failed",GetType().Name, invocation.TargetType.FullName, invocation.Method.Name);
            _logger.Error(e, "Cache interceptor threw an error.");
            
            // Error occured while parsing cache. Continue execution without using cache.
            invocation.Proceed();
        }
    }

    /// <summary>
    /// The attribute is looked up on the concrete target method first, then on the proxied method
    /// when there is no target. The result is null when neither carries a CacheableMethodAttribute.
    /// </summary>
    protected CacheableMethodAttribute? GetCacheMethodAttribute(IInvocation invocation)
    {
        // Check the class the interceptor was invoked on for the attribute.
        var target = invocation.MethodInvocationTarget;
        
        // As a fallback, check if the target is the method being called
        target ??= invocation.Method;

        return Attribute.GetCustomAttribute(target, typeof(CacheableMethodAttribute)) as CacheableMethodAttribute;
    }

    /// <summary>
    /// In hash-set mode the DTO is read from field cacheAttribute.DtoKey inside the hash at
    /// cacheKey, which is opened with the model's time to live. Otherwise it is read straight from
    /// cacheKey. The model's version is passed in both cases.
    /// </summary>
    protected virtual async Task<TCached?> GetFromCache<TCached>(string cacheKey,
        CacheableMethodAttribute cacheAttribute, DatabaseModelPropertiesAttribute databaseModelProperties, CancellationToken cancellationToken)
        where TCached : ICacheableDto
    {
        TCached? result;
        // If caching is able to use Hasesets, that is preferred.
        if (cacheAttribute.IsHashset)
        {
            var hashSet = await CacheDatabase.HashSetAsync(cacheKey, databaseModelProperties.GetTimeToLive(), cancellationToken);
            result = await hashSet.GetDtoAsync<TCached>(cacheAttribute.DtoKey, databaseModelProperties.GetVersion(), cancellationToken);
        }
        else
        {
            result = await CacheDatabase.GetDtoAsync<TCached>(cacheKey, databaseModelProperties.GetVersion(), cancellationToken);
        }

        return result;
    }

    /// <summary>
    /// The intercepted method must return Task&lt;TOutput?&gt;. Any other return type makes the
    /// cast throw InvalidCastException.
    /// </summary>
    protected virtual async Task<TOutput?> GetFromDatabase<TOutput>(IInvocationProceedInfo proceed,
        IInvocation invocation)
    {
        // This proceeds the execution to the database, then returns the execution in AfterMethodCall.
        proceed.Invoke();
        return await (Task<TOutput?>)invocation.ReturnValue;
    }

    protected virtual async Task AddToCache<TDto>(IDtoable<TDto> dtoableItem, string cacheKey,
        CacheableMethodAttribute cacheAttribute, DatabaseModelPropertiesAttribute databaseModelProperties, CancellationToken cancellationToken)
        where TDto : Dto<TDto>, ICacheableDto
    {
        // The entity is turned into its cacheable DTO before storage, then the non-generic
        // overload does the write.
        ICacheableDto itemToCache = dtoableItem.CreateDto();

        await AddToCache(itemToCache, cacheKey, cacheAttribute, databaseModelProperties, cancellationToken);
    }
    
    /// <summary>
    /// In hash-set mode the write uses the field name cacheAttribute.CachedType.Name, while
    /// GetFromCache reads field cacheAttribute.DtoKey. Both must name the same field for a stored
    /// value to be found again.
    /// </summary>
    protected virtual async Task AddToCache(ICacheableDto itemToCache, string cacheKey,
        CacheableMethodAttribute cacheAttribute, DatabaseModelPropertiesAttribute databaseModelProperties, CancellationToken cancellationToken)
    {
        // If caching is able to use Hasesets, that is preferred.
        if (cacheAttribute.IsHashset)
        {
            var hashSet =
                await CacheDatabase.HashSetAsync(cacheKey, databaseModelProperties.GetTimeToLive(), cancellationToken);
            await hashSet.SetDtoAsync(cacheAttribute.CachedType.Name, itemToCache, cancellationToken);
        }
        else
        {
            // If cache type is string, simple cache will suffice.
            await CacheDatabase.SetDtoAsync(cacheKey, itemToCache,  databaseModelProperties.GetTimeToLive(), true, cancellationToken);
        }
    }

    /// <summary>
    /// The target method must return Task&lt;List&lt;TOutput&gt;&gt;, otherwise the cast throws
    /// InvalidCastException.
    /// </summary>
    protected Task<List<TOutput>> GetListFromChangeTracker<TOutput>(IInvocation invocation)
    {
        return (Task<List<TOutput>>)GetFromChangeTracker(invocation);
    }

    protected Task<TOutput> GetFromChangeTracker<TOutput>(IInvocation invocation)
    {
        return (Task<TOutput>)GetFromChangeTracker(invocation);
    }

    /// <summary>
    /// Stops the stopwatch started by ExecuteWithErrorHandling and logs the elapsed milliseconds
    /// with the source's display name. A call before any ExecuteWithErrorHandling throws
    /// NullReferenceException because _stopwatch is still null.
    /// </summary>
    protected void LogTimer(IInvocation invocation, SourceType sourceType = SourceType.Cache)
    {
        _stopwatch.Stop();
        
        var source = sourceType.GetDisplayName();
        
        _logger.Debug("{Interceptor}: {Namespace}.{Method} {Source} took {TotalMilliseconds} ms.", GetType().Name, invocation.TargetType.FullName, invocation.Method.Name, source, _stopwatch.ElapsedMilliseconds);
    }
    private object GetFromChangeTracker(IInvocation invocation)
    { 
        // The parameter is found by name on the concrete method, so that method must declare a
        // parameter literally named useLocal. If it has none, CacheException is thrown.
        var index = Array.FindIndex(invocation.MethodInvocationTarget.GetParameters(),
            p => p.Name == "useLocal");
        if (index == -1)
        {
            throw new Exceptions.CacheException("useLocal parameter required for repository methods.");
        }

        
        // The argument array is cloned so the invocation's own arguments stay unchanged. Only a
        // boolean false is switched to true, and the method is then invoked by reflection directly
        // on InvocationTarget with these arguments.
        var overriddenParams = (object[])((object[])invocation.Arguments).Clone();
        if (overriddenParams[index] is bool && (bool)overriddenParams[index] == false)
        {
            overriddenParams[index] = true;
        }

        // With useLocal parameter true, The result should be local.
        return invocation.Method.Invoke(invocation.InvocationTarget, overriddenParams);
    }
}
