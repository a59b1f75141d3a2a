/*
 * Serves calls to methods whose cache attribute names an entity output type, trying three sources
 * in turn: entities already held by the change tracker, then the cache under a generated key, then
 * the real method, whose result is written back to the cache. Intercept checks the attribute's
 * types up front and then hands off to the generic InterceptMethod, which does the lookups in that
 * order.
 */
using System.Reflection;
using Weltetor.Wildcat.Shared.Models;
using Castle.DynamicProxy;
using Serilog;
using Weltetor.Wildcat.Shared.Attributes.Cache;
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Services.Cache;
using Weltetor.Wildcat.Shared.Services.Cache.CacheDatabase;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.Cache;
using Weltetor.Wildcat.Shared.Extensions;

namespace Weltetor.Wildcat.Shared.Interceptors.Cache;

/// <summary>
/// Interceptor for entities
/// </summary>
public class EntityInterceptor(ICacheDatabase cacheDatabase, IContextChangeTracker changeTracker,
    ICacheKeyService cacheKeyService, ILogger logger) : BaseInterceptor(logger, cacheDatabase), IInterceptor
{
    private readonly IContextChangeTracker _changeTracker = changeTracker;
    private readonly ICacheKeyService _cacheKeyService = cacheKeyService;
    
    /// <inheritdoc />
    public void Intercept(IInvocation invocation)
    {
        // The whole lookup, including the type checks below, runs inside the base class's error
        // handling.
        ExecuteWithErrorHandling(() =>
        {
            // A CancellationToken argument of the intercepted method is passed on to the key and
            // cache calls. If there is none, CancellationToken.None is used.
            CancellationToken cancellationToken = CancellationToken.None;
            if (invocation.Arguments.FirstOrDefault(a => a is CancellationToken) is CancellationToken token)
                cancellationToken = token;

            var cacheAttribute = GetCacheMethodAttribute(invocation);
            // Each type check matches the interface exactly against the type's implemented
            // interfaces, so a failing attribute is rejected before any cache or database work.
            if (!cacheAttribute.OutputType.GetInterfaces().Contains(typeof(IEntity)))
                throw new CacheException(
                    $"Output type {cacheAttribute.OutputType.Name} must implement {nameof(IEntity)} for {nameof(EntityInterceptor)}.");

            if (!cacheAttribute.CachedType.GetInterfaces().Contains(typeof(ICacheableDto)))
                throw new CacheException(
                    $"Cached type {cacheAttribute.CachedType.Name} must implement {nameof(ICacheableDto)} for {nameof(EntityInterceptor)}.");

            if (cacheAttribute.CachedType.GetDatabaseAttributeByType(DatabaseType.Redis) == null)
                throw new CacheException(
                    $"Cached type {cacheAttribute.CachedType.Name} must have a {nameof(DatabaseModelPropertiesAttribute)} with {nameof(DatabaseType.Redis)} for {nameof(EntityInterceptor)}.");

            // These instances only carry the runtime types into the generic call, because
            // InterceptMethod replaces both before reading them. Passing true permits non-public
            // parameterless constructors.
            var outputItem = Activator.CreateInstance(cacheAttribute.OutputType, true);
            var cachedItem = Activator.CreateInstance(cacheAttribute.CachedType, true);

            // The dynamic casts make the runtime bind TOutput and TCached to the actual output and
            // cached types. The method's constraints are checked at that point.
            return InterceptMethod((dynamic) invocation, (dynamic) outputItem, (dynamic) cachedItem,
                cacheAttribute, cancellationToken);
        }, invocation);
    }

    private async Task<TOutput> InterceptMethod<TOutput, TCached>(IInvocation invocation, TOutput outputItem,
        TCached cachedItem, CacheableMethodAttribute cacheAttribute, CancellationToken cancellationToken = default)
        where TOutput : class, IEntity
        where TCached : ICacheableDto
    {
        var outputType = cacheAttribute.OutputType;
        var databaseAttribute = cacheAttribute.CachedType.GetDatabaseAttributeByType(DatabaseType.Redis);
        
        if (outputType.GetInterfaces().Contains(typeof(IEntity)))
        {
            outputItem = await GetFromChangeTracker<TOutput>(invocation);
            if (outputItem is not null)
            {
                LogTimer(invocation, SourceType.ChangeTracker);
                return outputItem;
            }
        }
        
        // Proceed info is captured so that GetFromDatabase can still run the underlying method
        // after the awaited lookups.
        var proceedInfo = invocation.CaptureProceedInfo();
        var cacheKey =
            await _cacheKeyService.GenerateKeyAsync(cacheAttribute.Key, invocation.Arguments, typeof(TCached),
                cancellationToken);
        
        cachedItem = await GetFromCache<TCached>(cacheKey, cacheAttribute, databaseAttribute, cancellationToken);
        
        if (cachedItem is not null)
        {
            // The output type needs a constructor that accepts the cached type. Otherwise
            // Activator throws. The rebuilt entity is tracked so that later calls are served from
            // the change tracker.
            outputItem = (TOutput) Activator.CreateInstance(outputType, cachedItem);
            _changeTracker.Track(outputItem);
            LogTimer(invocation, SourceType.Cache);
            return outputItem;
        }

        outputItem = await GetFromDatabase<TOutput>(proceedInfo, invocation);
        // A null result from the method is returned as is and nothing is cached.
        if (outputItem is null)
            return default;
        
        // The dynamic cast picks the AddToCache overload for the entity's runtime type.
        await AddToCache((dynamic) outputItem, cacheKey, cacheAttribute, databaseAttribute, cancellationToken);
        LogTimer(invocation, SourceType.Database);
        return outputItem;
    }
}
