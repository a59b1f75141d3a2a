/*
 * Serves methods marked with a cacheable or hash-set cache attribute from a cache database,
 * falling back to the intercepted method and then storing its result. Intercept finds the
 * attributes and picks a CancellationToken from the arguments. It builds sample instances of the
 * cached and output types, so the runtime binds the generic arguments of one of four async paths,
 * and sets the returned task as the invocation's return value. Each path first asks the target's
 * change tracker for entity outputs, then reads the cache, and on a miss proceeds and writes the
 * result back. One stopwatch field times each call, started in Intercept and stopped by LogTimer.
 */
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using Weltetor.Wildcat.Shared.Attributes.Cache;
using Weltetor.Wildcat.Shared.Cache;
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.Models;
using Weltetor.Wildcat.Shared.Models.Empty;
using Weltetor.Wildcat.Shared.Services.Cache;
using Weltetor.Wildcat.Shared.Services.Cache.CacheDatabase;
using Castle.DynamicProxy;

namespace Weltetor.Wildcat.Shared.Interceptors.Cache
{
    [Obsolete("Split in to separate interceptors by type")]
    public class CacheInterceptor : IInterceptor
    {
        private readonly ICacheDatabase _cacheDatabase;
        private readonly ICacheKeyService _cacheKeyService;
        private readonly IContextChangeTracker _changeTracker;
        private readonly Serilog.ILogger _logger;
        /// <summary>
        /// Restarted at the start of every intercepted call and stopped by LogTimer, so it is
        /// shared by all calls this instance handles.
        /// </summary>
        private Stopwatch _stopwatch;

        public CacheInterceptor(
            ICacheDatabase cacheDatabase,
            ICacheKeyService cacheKeyService,
            IContextChangeTracker changeTracker,
            Serilog.ILogger logger)
        {
            _cacheDatabase = cacheDatabase;
            _cacheKeyService = cacheKeyService;
            _changeTracker = changeTracker;
            _logger = logger;
        }

        public void Intercept(IInvocation invocation)
        {
            var cacheAttribute = GetCacheMethodAttribute(invocation);

            var hashSetCacheAttribute = GetHashSetCacheMethodAttribute(invocation);
            // Methods without either attribute run unchanged and never touch the cache or the
            // stopwatch.
            if (cacheAttribute == null && hashSetCacheAttribute == null)
            {
                invocation.Proceed();
                return;
            }

            try
            {
                _stopwatch = new Stopwatch();
                _stopwatch.Start();

                var cancellationToken = CancellationToken.None;
                // The first argument whose runtime type is CancellationToken is used; without one,
                // CancellationToken.None is passed to every cache call.
                var ct = invocation.Arguments.FirstOrDefault(a => a is CancellationToken);
                if (ct is CancellationToken)
                {
                    cancellationToken = (CancellationToken)ct;
                }

                if (cacheAttribute != null)
                {
                    // For a List<T> cached type, the element types are instantiated, and
                    // OutputType must also be generic with the element as its first argument. For
                    // example, CachedType List<FooDto> with OutputType List<Foo> creates a FooDto
                    // and a Foo.
                    if (cacheAttribute.CachedType.IsGenericType && cacheAttribute.CachedType.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        dynamic outputItem = Activator.CreateInstance(cacheAttribute.OutputType.GenericTypeArguments[0], true);
                        dynamic cachedItem = Activator.CreateInstance(cacheAttribute.CachedType.GenericTypeArguments[0], true);
                        // The items are dynamic, so the call below is bound at run time and
                        // TCached, TOutput and TDto come from their runtime types. When the output
                        // type passes IsDtoableOutputType, the output item itself binds TDto;
                        // otherwise TDto is bound from an EmptyEntity.
                        dynamic dtoableItem = IsDtoableOutputType(cacheAttribute.OutputType) ? outputItem : new EmptyEntity();

                        invocation.ReturnValue = InterceptListWithCacheAsync(invocation, cacheAttribute, cachedItem, outputItem, dtoableItem, cancellationToken);
                    }
                    else
                    {
                        dynamic outputItem = Activator.CreateInstance(cacheAttribute.OutputType, true);
                        dynamic cachedItem = Activator.CreateInstance(cacheAttribute.CachedType, true);
                        dynamic dtoableItem = IsDtoableOutputType(cacheAttribute.OutputType) ? outputItem : new EmptyEntity();

                        invocation.ReturnValue = InterceptWithCacheAsync(invocation, cacheAttribute, cachedItem, outputItem, dtoableItem, cancellationToken);
                    }
                }
                // This is not an else branch, so a method carrying both attributes ends up
                // returning the hash-set task, which overwrites the one set above.
                if (hashSetCacheAttribute != null)
                {
                    if (hashSetCacheAttribute.CachedType.IsGenericType && hashSetCacheAttribute.CachedType.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        dynamic outputItem = Activator.CreateInstance(hashSetCacheAttribute.OutputType.GenericTypeArguments[0], true);
                        dynamic cachedItem = Activator.CreateInstance(hashSetCacheAttribute.CachedType.GenericTypeArguments[0], true);
                        dynamic dtoableItem = IsDtoableOutputType(hashSetCacheAttribute.OutputType) ? outputItem : new EmptyEntity();

                        invocation.ReturnValue = InterceptListWithHashSetCacheAsync(invocation, hashSetCacheAttribute, cachedItem, outputItem, dtoableItem, cancellationToken);
                    }
                    else
                    {
                        dynamic outputItem = Activator.CreateInstance(hashSetCacheAttribute.OutputType, true);
                        dynamic cachedItem = Activator.CreateInstance(hashSetCacheAttribute.CachedType, true);
                        dynamic dtoableItem = IsDtoableOutputType(hashSetCacheAttribute.OutputType) ? outputItem : new EmptyEntity();

                        invocation.ReturnValue = InterceptWithHashSetCacheAsync(invocation, hashSetCacheAttribute, cachedItem, outputItem, dtoableItem, cancellationToken);
                    }
                }
            }
            catch (Exception e)
            {
                // Only failures raised synchronously here, such as instance creation or dynamic
                // binding, reach this catch. Errors inside the async paths surface through the
                // returned task instead. On failure the real method runs without caching.
                _logger.Debug("CacheInterceptor: {Namespace}.{Method} failed", invocation.TargetType.FullName, invocation.Method.Name);
                _logger.Error(e, "Cache interceptor threw an error.");
                invocation.Proceed();
            }
        }

        /// <summary>
        /// Handles a single value: change tracker, then cache key lookup, then the real method,
        /// then a cache write. The cachedItem argument supplies only the DTO version and type
        /// binding; outputItem starts as a blank instance used for the IEntity check.
        /// </summary>
        private async Task<TOutput?> InterceptWithCacheAsync<TCached, TOutput, TDto>(
            IInvocation invocation,
            CacheableMethodAttribute cacheAttribute,
            TCached cachedItem,
            TOutput? outputItem,
            IDtoable<TDto> dtoableItem,
            CancellationToken cancellationToken)
            where TCached : ICacheableDto
            where TOutput : class
            where TDto : Dto<TDto>, ICacheableDto
        {
            if (outputItem is IEntity)
            {
                // A non-null result from re-invoking the method with useLocal set is returned
                // directly and skips the cache.
                if (await GetFromChangeTracker(invocation, outputItem) is TOutput outputTrackedItem)
                {
                    LogTimer(invocation, SourceType.ChangeTracker);
                    return outputTrackedItem;
                }
            }

            // Captured so the real method can still be invoked from this async continuation after
            // Intercept has already returned.
            var proceedInfo = invocation.CaptureProceedInfo();
            var key = await _cacheKeyService.GenerateKeyAsync(cacheAttribute.Key, invocation.Arguments, cacheAttribute.CachedType, cancellationToken);
            var result = await _cacheDatabase.GetDtoAsync<TCached>(key, cachedItem.GetDtoVersion(DatabaseType.Redis), cancellationToken);
            
            if (result is not null)
            {
                // When both types are the same, the cached DTO is returned as is. Otherwise
                // OutputType is built through a constructor that takes the DTO, and the new object
                // is registered with the change tracker.
                if (cacheAttribute.CachedType == cacheAttribute.OutputType)
                {
                    outputItem = result as TOutput;
                }
                else
                {
                    outputItem = (TOutput?) Activator.CreateInstance(cacheAttribute.OutputType, result);
                    _changeTracker.Track(outputItem);
                }

                LogTimer(invocation);
                return outputItem;
            }
            
            proceedInfo.Invoke();
            // ReturnValue is a Task of a type only known at run time, so it is awaited
            // dynamically.
            outputItem = await (dynamic) invocation.ReturnValue;

            // A null result is returned without writing anything to the cache, so the next call
            // misses again.
            if (outputItem is null)
            {
                return default;
            }

            ICacheableDto cachedDatabaseItem;
            // An output that can produce its DTO is stored as that DTO. An output that is already
            // a cacheable DTO is stored directly, and any other output throws ArgumentException
            // inside the task.
            if (outputItem is IDtoable<TDto> dtoableTDto)
            {
                cachedDatabaseItem = (ICacheableDto) dtoableTDto.CreateDto();
            }
            else
            {
                if (outputItem is ICacheableDto cacheableItem)
                {
                    cachedDatabaseItem = cacheableItem;
                }
                else
                {
                    throw new ArgumentException("outputItem");
                }
            }

            // The time to live comes from the Redis database attribute declared on the cached
            // type.
            var databaseAttribute = cacheAttribute.CachedType.GetDatabaseAttributeByType(DatabaseType.Redis);
            await _cacheDatabase.SetDtoAsync(key, cachedDatabaseItem, databaseAttribute.GetTimeToLive(), true, cancellationToken);

            LogTimer(invocation, SourceType.Database);

            return outputItem;
        }

        /// <summary>
        /// List counterpart of InterceptWithCacheAsync, backed by a cache list stored under one key
        /// instead of a single DTO.
        /// </summary>
        private async Task<List<TOutput>?> InterceptListWithCacheAsync<TCached, TOutput, TDto>(
            IInvocation invocation,
            CacheableMethodAttribute cacheAttribute,
            TCached cachedItem,
            TOutput? outputItem,
            IDtoable<TDto> dtoableItem,
            CancellationToken cancellationToken)
            where TCached : ICacheableDto
            where TOutput : class
            where TDto : Dto<TDto>, ICacheableDto
        {
            List<TOutput>? result = null;
            if (outputItem is IEntity)
            {
                // The null result only fixes the generic type, so the method is re-invoked
                // expecting a Task<List<TOutput>>.
                result = await GetFromChangeTracker(invocation, result);
                if (result is not null)
                {
                    LogTimer(invocation, SourceType.ChangeTracker);
                    return result;
                }
            }

            var proceedInfo = invocation.CaptureProceedInfo();
            var key = await _cacheKeyService.GenerateKeyAsync(cacheAttribute.Key, invocation.Arguments, cacheAttribute.CachedType, cancellationToken);

            var databaseAttribute = cacheAttribute.CachedType.GetDatabaseAttributeByType(DatabaseType.Redis);
            var cacheList = await _cacheDatabase.DtoListAsync<TCached>(key, databaseAttribute.GetTimeToLive(), cancellationToken);
            // An empty cache list counts as a miss, so a method that returns an empty list is
            // invoked again on every call.
            if(await cacheList.GetLengthAsync(cancellationToken) != 0)
            {
                var cachedResult = (await cacheList.GetAllAsync(cancellationToken)).ToList();
                if (cacheAttribute.CachedType == cacheAttribute.OutputType)
                {
                    result = cachedResult as List<TOutput>;
                }
                else
                {
                    // Each cached DTO is wrapped by a TOutput constructor taking the DTO, and
                    // every wrapped item is tracked.
                    result = cachedResult.Select(ci => (TOutput) Activator.CreateInstance(typeof(TOutput), ci)).ToList();
                    result.ForEach(oi => _changeTracker.Track(oi));
                }

                LogTimer(invocation);
                return result;
            }

            proceedInfo.Invoke();
            result = await (dynamic) invocation.ReturnValue;

            List<TCached> cachedResultToAdd;
            // DTOs are created only when every item can produce one; otherwise the list is reused
            // through an as-cast to List<TCached>.
            if (result.Count() > 0)
            {
                if (result.All(oi => oi is IDtoable<TDto>))
                {
                    cachedResultToAdd = result
                        .Select(oi => (ICacheableDto) ((IDtoable<TDto>) oi).CreateDto())
                        .Cast<TCached>()
                        .ToList();
                }
                else
                {
                    cachedResultToAdd = result as List<TCached>;
                }
            }
            else
            {
                cachedResultToAdd = result as List<TCached>;
            }

            // Clearing before adding replaces the stored list instead of appending to entries from
            // an earlier load.
            await cacheList.ClearAsync(cancellationToken);
            await cacheList.AddAsync(cachedResultToAdd, cancellationToken);

            LogTimer(invocation, SourceType.Database);

            return result;
        }

        /// <summary>
        /// Like InterceptWithCacheAsync, but the value lives in a field named by DtoKey inside a
        /// hash set keyed by HashsetKey, with the attribute's own Ttl.
        /// </summary>
        private async Task<TOutput?> InterceptWithHashSetCacheAsync<TCached, TOutput, TDto>(
            IInvocation invocation,
            HashSetCacheMethodAttribute hashSetCacheAttribute,
            TCached cachedItem,
            TOutput? outputItem,
            IDtoable<TDto> dtoableItem,
            CancellationToken cancellationToken)
            where TCached : ICacheableDto
            where TOutput : class
            where TDto : Dto<TDto>, ICacheableDto
        {
            if(outputItem is IEntity)
            {
                if (await GetFromChangeTracker(invocation, outputItem) is TOutput outputTrackedItem)
                {
                    LogTimer(invocation, SourceType.ChangeTracker);
                    return outputTrackedItem;
                }
            }

            var proceedInfo = invocation.CaptureProceedInfo();
            var key = await _cacheKeyService.GenerateKeyAsync(hashSetCacheAttribute.HashsetKey, invocation.Arguments, hashSetCacheAttribute.CachedType, cancellationToken);
            var dtoKey = hashSetCacheAttribute.DtoKey;

            var cacheHashSet = await _cacheDatabase.HashSetAsync(key, hashSetCacheAttribute.Ttl, cancellationToken);
            var result = await cacheHashSet.GetDtoAsync<TCached>(dtoKey, cachedItem.GetDtoVersion(DatabaseType.Redis), cancellationToken);
            if (result is not null)
            {
                if (hashSetCacheAttribute.CachedType == hashSetCacheAttribute.OutputType)
                {
                    outputItem = result as TOutput;
                }
                else
                {
                    outputItem = (TOutput?) Activator.CreateInstance(hashSetCacheAttribute.OutputType, result);
                    _changeTracker.Track(outputItem);
                }

                LogTimer(invocation);
                return outputItem;
            }

            // A null read while the field exists is only logged as a warning; the method still
            // runs and the field is rewritten.
            if (await cacheHashSet.IsExistAsync(dtoKey, cancellationToken))
            {
                _logger.Warning("An error may have occurred when retrieving {Dtokey} from Cache", dtoKey);
            }

            proceedInfo.Invoke();
            outputItem = await (dynamic) invocation.ReturnValue;

            if (outputItem is null)
            {
                // Unlike the plain-key path, a null result is written to the field before
                // returning.
                await cacheHashSet.SetAsync(dtoKey, null, true, cancellationToken);
                LogTimer(invocation, SourceType.Database);
                return default;
            }

            ICacheableDto cachedDatabaseItem;
            if (outputItem is IDtoable<TDto> dtoable)
            {
                cachedDatabaseItem = (ICacheableDto) dtoable.CreateDto();
            }
            else
            {
                if (outputItem is ICacheableDto cacheableItem)
                {
                    cachedDatabaseItem = cacheableItem;
                }
                else
                {
                    throw new ArgumentException("outputItem");
                }
            }

            await cacheHashSet.SetDtoAsync(dtoKey, cachedDatabaseItem, cancellationToken);
            LogTimer(invocation, SourceType.Database);

            return outputItem;
        }

        /// <summary>
        /// List counterpart of InterceptWithHashSetCacheAsync, storing the whole list in one
        /// hash-set field.
        /// </summary>
        private async Task<List<TOutput>?> InterceptListWithHashSetCacheAsync<TCached, TOutput, TDto>(
            IInvocation invocation,
            HashSetCacheMethodAttribute hashSetCacheAttribute,
            TCached cachedItem,
            TOutput? outputItem,
            IDtoable<TDto> dtoableItem,
            CancellationToken cancellationToken)
            where TCached : ICacheableDto
            where TOutput : class
            where TDto : Dto<TDto>, ICacheableDto
        {
            List<TOutput>? result = null;
            if (outputItem is IEntity)
            {
                result = await GetFromChangeTracker(invocation, result);
                if (result is not null)
                {
                    LogTimer(invocation, SourceType.ChangeTracker);
                    return result;
                }
            }

            var proceedInfo = invocation.CaptureProceedInfo();
            // The key type here is the element type from cachedItem.GetType(), such as FooDto,
            // whereas the other paths pass CachedType, such as List<FooDto>.
            var key = await _cacheKeyService.GenerateKeyAsync(hashSetCacheAttribute.HashsetKey, invocation.Arguments, cachedItem.GetType(), cancellationToken);
            var dtoKey = hashSetCacheAttribute.DtoKey;

            var cacheHashSet = await _cacheDatabase.HashSetAsync(key, hashSetCacheAttribute.Ttl, cancellationToken);
            // A missing field yields null through the null-conditional, and an empty list is
            // treated the same as a miss.
            var cachedResult = (await cacheHashSet.GetDtoListAsync<TCached>(dtoKey, cachedItem.GetDtoVersion(DatabaseType.Redis), cancellationToken))?.ToList();
            if (cachedResult is not null && cachedResult.Count() > 0)
            {
                if (hashSetCacheAttribute.CachedType == hashSetCacheAttribute.OutputType)
                {
                    result = cachedResult as List<TOutput>;
                }
                else
                {
                    result = cachedResult.Select(ci => (TOutput) Activator.CreateInstance(typeof(TOutput), ci)).ToList();
                    result.ForEach(oi => _changeTracker.Track(oi));
                }

                LogTimer(invocation);
                return result;
            }

            proceedInfo.Invoke();
            result = await (dynamic) invocation.ReturnValue;

            List<TCached> cachedResultToAdd;
            if (result.Count() > 0)
            {
                if (result.All(oi => oi is IDtoable<TDto>))
                {
                    cachedResultToAdd = result
                        .Select(oi => (ICacheableDto) ((IDtoable<TDto>) oi).CreateDto())
                        .Cast<TCached>()
                        .ToList();
                }
                else
                {
                    cachedResultToAdd = result as List<TCached>;
                }
            }
            else
            {
                cachedResultToAdd = result as List<TCached>;
            }

            // The field is overwritten with the freshly loaded list, including an empty one.
            await cacheHashSet.SetDtoListAsync(dtoKey, cachedResultToAdd, cancellationToken);
            LogTimer(invocation, SourceType.Database);

            return result;
        }

        /// <summary>
        /// Re-runs the intercepted method with useLocal forced to true and returns its task. The
        /// target method must declare a parameter named exactly useLocal, or a CacheException is
        /// thrown.
        /// </summary>
        private Task<TOutput> GetFromChangeTracker<TOutput>(
            IInvocation invocation,
            TOutput outputItem)
        {
            var useLocalParameterIndex = Array.FindIndex(invocation.MethodInvocationTarget.GetParameters(), p => p.Name == "useLocal");
            if (useLocalParameterIndex == -1)
            {
                throw new CacheException("useLocal parameter required for repository methods.");
            }

            // The arguments are cloned so invocation.Arguments stays unchanged for the later
            // proceed call.
            var parameters = (object[]) invocation.Arguments.Clone();
            // Only a bool argument is switched to true; any other value at that position is passed
            // through unchanged.
            if (parameters[useLocalParameterIndex] is bool useLocal)
            {
                if (!useLocal)
                {
                    parameters[useLocalParameterIndex] = true;
                }
            }

            // The method is invoked by reflection on InvocationTarget, and its return value must
            // be exactly a Task<TOutput> or the cast throws.
            return (Task<TOutput>) invocation.Method.Invoke(invocation.InvocationTarget, parameters);
        }

        private CacheableMethodAttribute GetCacheMethodAttribute(IInvocation invocation)
        {
            var methodInfo = invocation.MethodInvocationTarget;
            // Falls back to the interface method when there is no target method, and inherited
            // attributes count because inherit is true.
            if (methodInfo == null)
            {
                methodInfo = invocation.Method;
            }

            return Attribute.GetCustomAttribute(methodInfo, typeof(CacheableMethodAttribute), true) as CacheableMethodAttribute;
        }

        private HashSetCacheMethodAttribute GetHashSetCacheMethodAttribute(IInvocation invocation)
        {
            var methodInfo = invocation.MethodInvocationTarget;
            if (methodInfo == null)
            {
                methodInfo = invocation.Method;
            }

            return Attribute.GetCustomAttribute(methodInfo, typeof(HashSetCacheMethodAttribute), true) as HashSetCacheMethodAttribute;
        }

        /// <summary>
        /// Logs the time since Intercept started, with the default source meaning a cache hit.
        /// Because the stopwatch is stopped and not restarted, each path calls this once per
        /// invocation.
        /// </summary>
        private void LogTimer(IInvocation invocation, SourceType sourceType = SourceType.Cache)
        {
            _stopwatch.Stop();
            var source = sourceType.GetDisplayName();
            _logger.Debug("CacheInterceptor: {Namespace}.{Method} {Source} took {TotalMilliseconds} ms.",
                invocation.TargetType.FullName,
                invocation.Method.Name,
                source,
                _stopwatch.ElapsedMilliseconds);
        }

        private bool IsDtoableOutputType(Type type)
        {
            // An enumerable is reduced to its first generic argument, so List<Foo> is checked as
            // Foo. A non-generic enumerable has no such argument, and First throws.
            if (typeof(IEnumerable).IsAssignableFrom(type))
            {
                type = type.GetGenericArguments().First();
            }

            // Counts interfaces that are closed IDtoable<> or IEntity and requires exactly two.
            // For example, Foo implementing IEntity and IDtoable<FooDto> counts 2 and returns
            // true, while Foo implementing IEntity alone counts 1 and returns false.
            return type
                .GetInterfaces()
                .Count(i => (i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDtoable<>)) || i.UnderlyingSystemType == typeof(IEntity)) == 2;
        }
    }
}
