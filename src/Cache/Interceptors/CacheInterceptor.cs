/*
 * Wraps calls on proxied methods marked with CacheableMethodAttribute or
 * HashSetCacheMethodAttribute, and serves their async results from one of three sources in order:
 * the local change tracker, then the Redis-backed cache, then the original method. Intercept reads
 * the attribute and creates throwaway instances of the cached and output types. A dynamic call
 * then binds the generic parameters of one of four worker methods: single value or list, each with
 * plain-key or hash-set storage. Each worker returns its own task as the invocation's ReturnValue.
 * On a cache miss it proceeds the original call, awaits it and writes the result back.
 * CacheTelemetry.Start in Intercept pairs with CacheTelemetry.Record in LogTimer to time the whole
 * lookup.
 */
using Weltetor.Wildcat.Shared.Cache.Attributes;
using Weltetor.Wildcat.Shared.Cache.Services;
using Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Databases.Redis;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.Models;
using Weltetor.Wildcat.Shared.Models.Empty;
using Weltetor.Wildcat.Shared.Exceptions;
using Castle.DynamicProxy;
using Serilog;
using System.Diagnostics;
using Serilog.Events;

namespace Weltetor.Wildcat.Shared.Cache.Interceptors;

/// <summary>
/// Castle DynamicProxy interceptor, so it runs synchronously on the proxied call and must set
/// ReturnValue or call Proceed before returning.
/// </summary>
[Obsolete("Split in to separate interceptors by type")]
public class CacheInterceptor : IInterceptor
{
    private readonly ICacheDatabase _cacheDatabase;
    private readonly ICacheKeyService _cacheKeyService;
    private readonly IContextChangeTracker _changeTracker;
    private readonly ILogger _logger;
    /// <summary>
    /// Read once in the constructor, so debug logging here follows the logger's level at
    /// construction time, not later changes.
    /// </summary>
    private readonly bool _willLogDebug;

    /// <summary>
    /// Initializes a new instance of the <see cref="CacheInterceptor"/> class.
    /// </summary>
    /// <param name="cacheDatabase">The cache database.</param>
    /// <param name="cacheKeyService">The cache key service.</param>
    /// <param name="changeTracker">The change tracker.</param>
    /// <param name="logger">The logger.</param>
    public CacheInterceptor(ICacheDatabase cacheDatabase, ICacheKeyService cacheKeyService, IContextChangeTracker changeTracker, ILogger logger)
    {
        _cacheDatabase = cacheDatabase;
        _cacheKeyService = cacheKeyService;
        _changeTracker = changeTracker;
        _logger = logger;
        _willLogDebug = _logger.IsEnabled(LogEventLevel.Debug);
    }

    /// <summary>
    /// Interface for intercepting invocation calls.
    /// </summary>
    /// <param name="invocation">An <see cref="T:Castle.DynamicProxy.IInvocation" /> facilitates the invocation of a method call target normally.</param>
    public void Intercept(IInvocation invocation)
    {
        CacheableMethodAttribute cacheAttribute = GetCacheMethodAttribute(invocation);
        HashSetCacheMethodAttribute hashSetCacheAttribute = GetHashSetCacheMethodAttribute(invocation);

        // Methods without either attribute pass straight through, with no telemetry or key
        // generation.
        if (cacheAttribute == null && hashSetCacheAttribute == null)
        {
            invocation.Proceed();
            return;
        }

        try
        {
            CacheTelemetry.Start();
            var ct = CancellationToken.None;
            
            // The first CancellationToken among the arguments flows into key generation and cache
            // reads. The pattern match unboxes it, and a call without one uses None.
            if (invocation.Arguments.FirstOrDefault(a => a is CancellationToken) is CancellationToken token)
            {
                ct = token;
            }

            if (cacheAttribute != null)
            {
                // A List<> cached type selects the list worker. Element types are instantiated
                // here, so with CachedType List<X> and OutputType List<Y> the generic parameters
                // become X and Y.
                if (cacheAttribute.CachedType.IsGenericType
                        && cacheAttribute.CachedType.GetGenericTypeDefinition() == typeof(List<>)
               )
                {
                    var outputItem = Activator.CreateInstance(cacheAttribute.OutputType.GenericTypeArguments[0], true);
                    var cachedItem = Activator.CreateInstance(cacheAttribute.CachedType.GenericTypeArguments[0], true);
                    // The dtoable slot is typed IDtoable<TDto>. The output instance fills it only
                    // when IsDtoableOutputType finds both interfaces, and EmptyEntity fills it
                    // otherwise so TDto can still be bound.
                    var dtoableItem = IsDtoableOutputType(cacheAttribute.OutputType) ? outputItem : new EmptyEntity();
                    // Instances of the element types are passed, so the dynamic call binds TCached,
                    // TOutput and TDto to them and the method returns List<TOutput>.
                    invocation.ReturnValue = InterceptListWithCacheAsync(invocation, cacheAttribute, (dynamic)cachedItem!, (dynamic)outputItem!, (dynamic)dtoableItem!, ct);
                }
                else
                {
                    var outputItem = Activator.CreateInstance(cacheAttribute.OutputType, true);
                    var cachedItem = Activator.CreateInstance(cacheAttribute.CachedType, true);
                    var dtoableItem = IsDtoableOutputType(cacheAttribute.OutputType) ? outputItem : new EmptyEntity();
                    // The dynamic dispatch infers TCached, TOutput and TDto from the runtime types of
                    // these throwaway instances. The instances are not otherwise used as values.
                    invocation.ReturnValue = InterceptWithCacheAsync(invocation, cacheAttribute, (dynamic)cachedItem!, (dynamic)outputItem!, (dynamic)dtoableItem!, ct);
                }
            }

            // When both attributes are present this block runs second, and its task replaces the
            // ReturnValue set above.
            if (hashSetCacheAttribute != null)
            {
                // Same dispatch as the cacheable branch, but routed to the hash-set workers, which
                // store the value under a field of a hash rather than a plain key.
                if (hashSetCacheAttribute.CachedType.IsGenericType
                        && hashSetCacheAttribute.CachedType.GetGenericTypeDefinition() == typeof(List<>)
               )
                {
                    var outputItem = Activator.CreateInstance(hashSetCacheAttribute.OutputType.GenericTypeArguments[0], true);
                    var cachedItem = Activator.CreateInstance(hashSetCacheAttribute.CachedType.GenericTypeArguments[0], true);
                    var dtoableItem = IsDtoableOutputType(hashSetCacheAttribute.OutputType) ? outputItem : new EmptyEntity();
                    invocation.ReturnValue = InterceptListWithHashSetCacheAsync(invocation, hashSetCacheAttribute, (dynamic)cachedItem!, (dynamic)outputItem!, (dynamic)dtoableItem!, ct);
                }
                else
                {
                    var outputItem = Activator.CreateInstance(hashSetCacheAttribute.OutputType, true);
                    var cachedItem = Activator.CreateInstance(hashSetCacheAttribute.CachedType, true);
                    var dtoableItem = IsDtoableOutputType(hashSetCacheAttribute.OutputType) ? outputItem : new EmptyEntity();
                    invocation.ReturnValue = InterceptWithHashSetCacheAsync(invocation, hashSetCacheAttribute, (dynamic)cachedItem!, (dynamic)outputItem!, (dynamic)dtoableItem!, ct);
                }
            }
        }
        catch (Exception ex) // We want the underlying call to run if there is an issue with the Cache call
        {
            // This catch sees only exceptions thrown before a worker's task is handed back, such
            // as type construction or dynamic binding failures. The original method then runs
            // unintercepted, without telemetry recording.
            if (_willLogDebug)
            {
                _logger.Debug("CacheInterceptor: {Namespace}.{Method} failed", invocation.TargetType.FullName, invocation.Method.Name);
            }

            _logger.Error(ex, "Cache interceptor threw an error.");
            invocation.Proceed();
        }
    }

    /// <summary>
    /// Returns the value from the change tracker, the cache or the original call. The result is
    /// cached as a DTO when the output is IDtoable&lt;TDto&gt; or is already an ICacheableDto.
    /// </summary>
    private async Task<TOutput> InterceptWithCacheAsync<TCached, TOutput, TDto>(IInvocation invocation, CacheableMethodAttribute cacheAttribute, TCached cachedItem, TOutput outputItem, IDtoable<TDto> dtoableItem, CancellationToken cancellationToken)
        where TOutput : class
        where TCached : ICacheableDto
        where TDto : Dto<TDto>, ICacheableDto
    {
        // Only entity outputs consult the change tracker, which re-invokes the target with
        // useLocal forced to true.
        if (outputItem is IEntity)
        {
            // Get from local context change tracker
            var item = await GetFromChangeTracker<TOutput>(invocation);
            if (item != null)
            {
                LogTimer(invocation, SourceType.ChangeTracker);
                return item;
            }
        }

        // Proceed the invocation to fetch from database if it doesn't exist in cache
        var proceedInfo = invocation.CaptureProceedInfo();

        var key = await _cacheKeyService.GenerateKeyAsync(cacheAttribute.Key, invocation.Arguments, cacheAttribute.CachedType, cancellationToken);
        // The version passed to the cache read comes from the throwaway cached instance, which is
        // why Intercept creates it with a non-public constructor allowed.
        cachedItem = await _cacheDatabase.GetDtoAsync<TCached>(key, cachedItem!.GetDtoVersion(DatabaseType.Redis));

        if (cachedItem != null)
        {
            // Deserialize cached value to output type if necessary
            if (cacheAttribute.CachedType == cacheAttribute.OutputType)
            {
                outputItem = cachedItem as TOutput;
            }
            else
            {
                // Differing types require the output type to have a constructor taking the cached
                // DTO. The built object is registered with the change tracker.
                outputItem = (TOutput)Activator.CreateInstance(cacheAttribute.OutputType, cachedItem)!;
                _changeTracker.Track(outputItem!);
            }

            LogTimer(invocation, SourceType.Cache);
            return outputItem!;
        }
        else
        {
            // Invoke replaces ReturnValue with the original method's task, and the dynamic await
            // then unwraps it to TOutput.
            proceedInfo.Invoke();

            // Await the result of the original call.
            outputItem = await (dynamic)invocation.ReturnValue;

            // A null result is returned without writing to the cache, so the next call with the
            // same key reaches the original method again.
            if (outputItem == null)
            {
                return default!;
            }

            ICacheableDto dto;
            // IDtoable outputs are converted with CreateDto; outputs that are already
            // ICacheableDto are stored as they are; anything else throws an ArgumentException
            // whose message is just "outputItem".
            if (outputItem is IDtoable<TDto> itemDtoable)
            {
                dto = (ICacheableDto)itemDtoable.CreateDto();
            }
            else if (outputItem is ICacheableDto itemCacheableDto)
            {
                dto = itemCacheableDto;
            }
            else
            {
                throw new ArgumentException(nameof(outputItem));
            }

            // Expiry is taken from the Redis attribute of the cached type
            var dbAttr = cacheAttribute.CachedType.GetDatabaseAttributeByType(DatabaseType.Redis);
            await _cacheDatabase.SetDtoAsync(key, dto, dbAttr.GetTimeToLive(), true);
            LogTimer(invocation, SourceType.Database);
            return outputItem;
        }
    }

    /// <summary>
    /// List counterpart of InterceptWithCacheAsync, keeping the elements in a cache list instead of
    /// a single DTO.
    /// </summary>
    private async Task<List<TOutput>> InterceptListWithCacheAsync<TCached, TOutput, TDto>(IInvocation invocation, CacheableMethodAttribute cacheAttribute 
       , TCached cachedItem, TOutput outputItem, IDtoable<TDto> dtoableItem, CancellationToken cancellationToken)
       where TOutput : class
       where TCached : ICacheableDto
       where TDto : Dto<TDto>, ICacheableDto
    {
        if (outputItem is IEntity)
        {
            // Get from local context change tracker
            var item = await GetFromChangeTracker<List<TOutput>>(invocation);
            if (item != null)
            {
                LogTimer(invocation, SourceType.ChangeTracker);
                return item;
            }
        }

        // Proceed the invocation to fetch from database if it doesn't exist in cache
        var proceedInfo = invocation.CaptureProceedInfo();

        // Unlike the single-value path, the key is built from the element type TCached, not from
        // the List<> CachedType on the attribute.
        var key = await _cacheKeyService.GenerateKeyAsync(cacheAttribute.Key, invocation.Arguments, typeof(TCached), cancellationToken);
        var list = _cacheDatabase.GetList(key, typeof(TCached).GetDatabaseAttributeByType(DatabaseType.Redis).GetTimeToLive());

        var listCount = await list.GetLengthAsync();

        // A length of zero counts as a miss, so an empty result is fetched from the original
        // method on every call.
        if (listCount != 0)
        {
            var cachedValues = await list.DeserializeAllAsync<TCached>(cancellationToken);

            // Deserialize cached value to output type if necessary
            List<TOutput> outputList;

            if (cacheAttribute.CachedType == cacheAttribute.OutputType)
            {
                // Equal attribute types mean TCached and TOutput are the same element type, so
                // this cast keeps the deserialized list itself.
                outputList = cachedValues as List<TOutput>;
            }
            else
            {
                outputList = cachedValues.Select(ci => (TOutput)Activator.CreateInstance(typeof(TOutput), ci!)!)
                    .ToList();

                outputList.ForEach(oi => _changeTracker.Track(oi!));
            }

            LogTimer(invocation, SourceType.Cache);
            return outputList;
        }
        else
        {
            proceedInfo.Invoke();

            // Await the result of the original call.
            List<TOutput> outputList = await (dynamic)invocation.ReturnValue;

            // Insert in to cache followed by clearing the list
            List<TCached> cachedList;

            // Conversion to DTOs happens only when every element is IDtoable<TDto>. Otherwise the
            // list is cast directly, which gives a non-null list only when TOutput is TCached. An
            // empty result also takes the cast path.
            if (outputList.Count > 0 && outputList.All(oi => oi is IDtoable<TDto>))
            {
                cachedList = outputList
                    .Select(oi => ((IDtoable<TDto>)oi).CreateDto() as ICacheableDto)
                    .Cast<TCached>().ToList();
            }
            else
            {
                cachedList = outputList as List<TCached>;
            }

            // Clearing first means the add replaces the stored elements instead of appending to
            // whatever is in the list.
            await list.ClearAsync();
            await list.SerializeAddAsync(cachedList!);

            LogTimer(invocation, SourceType.Database);
            return outputList;
        }
    }

    /// <summary>
    /// Hash-set variant of InterceptWithCacheAsync. HashsetKey plus the arguments names the hash,
    /// and the attribute's DtoKey names the field inside it.
    /// </summary>
    private async Task<TOutput> InterceptWithHashSetCacheAsync<TCached, TOutput, TDto>(IInvocation invocation, HashSetCacheMethodAttribute hashSetCacheAttribute, TCached cachedItem, TOutput outputItem
        , IDtoable<TDto> dtoableItem, CancellationToken cancellationToken)
        where TOutput : class
        where TCached : ICacheableDto
        where TDto : Dto<TDto>, ICacheableDto
    {
        if (outputItem is IEntity)
        {
            // Get from local context change tracker
            var item = await GetFromChangeTracker<TOutput>(invocation);
            if (item != null)
            {
                LogTimer(invocation, SourceType.ChangeTracker);
                return item;
            }
        }

        // Proceed the invocation to fetch from database if it doesn't exist in cache
        var proceedInfo = invocation.CaptureProceedInfo();

        var key = await _cacheKeyService.GenerateKeyAsync(hashSetCacheAttribute.HashsetKey, invocation.Arguments, hashSetCacheAttribute.CachedType, cancellationToken);
        var dtoKey = hashSetCacheAttribute.DtoKey;

        // The TTL comes from the attribute's Ttl, not from the Redis database attribute used by
        // the plain-key workers.
        var hashSet = _cacheDatabase.GetHashSet(key, hashSetCacheAttribute.Ttl);

        TCached cachedDto = await hashSet.GetDtoValueAsync<TCached>(dtoKey, cachedItem!.GetDtoVersion(DatabaseType.Redis), cancellationToken);
        cachedItem = cachedDto;

        if (cachedItem != null)
        {
            // Deserialize cached value to output type if necessary
            if (hashSetCacheAttribute.CachedType == hashSetCacheAttribute.OutputType)
            {
                outputItem = cachedItem as TOutput;
            }
            else
            {
                outputItem = (TOutput)Activator.CreateInstance(hashSetCacheAttribute.OutputType, cachedItem)!;
                _changeTracker.Track(outputItem!);
            }

            LogTimer(invocation, SourceType.Cache);
            return outputItem!;
        }
        else
        {
            // A field that exists but yielded no DTO is logged as a warning before falling back to
            // the original call.
            if (await hashSet.ContainsKeyAsync(dtoKey))
            {
                _logger.Warning("An error may have occurred when retrieving {Dtokey} from Cache", dtoKey);
            }

            proceedInfo.Invoke();

            // Await the result of the original call.
            outputItem = await (dynamic)invocation.ReturnValue;

            if (outputItem == null)
            {
                // Unlike the plain-key path, a null result is written under the field before null
                // is returned.
                await hashSet.SetValueAsync(dtoKey, null, true);
                LogTimer(invocation, SourceType.Database);
                return default!;
            }

            ICacheableDto dto;

            if (outputItem is IDtoable<TDto> itemDtoable)
            {
                dto = (ICacheableDto)itemDtoable.CreateDto();
            }
            else if (outputItem is ICacheableDto itemCacheableDto)
            {
                dto = itemCacheableDto;
            }
            else
            {
                throw new ArgumentException(nameof(outputItem));
            }

            // The dto is chosen by the same rules as the single-value cache path above.
            await hashSet.SetDtoValueAsync(dtoKey, dto, cancellationToken);

            LogTimer(invocation, SourceType.Database);
            return outputItem;
        }
    }

    /// <summary>
    /// List variant of the hash-set worker. The whole list is stored under one field of the hash.
    /// </summary>
    private async Task<List<TOutput>> InterceptListWithHashSetCacheAsync<TCached, TOutput, TDto>(IInvocation invocation, HashSetCacheMethodAttribute hashSetCacheAttribute, TCached cachedItem, TOutput outputItem
        , IDtoable<TDto> dtoableItem, CancellationToken cancellationToken)
        where TOutput : class
        where TCached : ICacheableDto
        where TDto : Dto<TDto>, ICacheableDto
    {
        if (outputItem is IEntity)
        {
            // Get from local context change tracker
            var item = await GetFromChangeTracker<List<TOutput>>(invocation);
            if (item != null)
            {
                LogTimer(invocation, SourceType.ChangeTracker);
                return item;
            }
        }

        // Proceed the invocation to fetch from database if it doesn't exist in cache
        var proceedInfo = invocation.CaptureProceedInfo();

        // The key type here is the runtime type of the element instance, which matches TCached as
        // created in Intercept.
        var key = await _cacheKeyService.GenerateKeyAsync(hashSetCacheAttribute.HashsetKey, invocation.Arguments, cachedItem!.GetType(), cancellationToken);
        var dtoKey = hashSetCacheAttribute.DtoKey;

        var hashSet = _cacheDatabase.GetHashSet(key, hashSetCacheAttribute.Ttl);

        // The null-conditional covers a read that returns no list. Together with the count check,
        // a null or empty list is a miss.
        var list = (await hashSet.GetDtoListAsync<TCached>(dtoKey, cachedItem!.GetDtoVersion(DatabaseType.Redis), cancellationToken))?.ToList();
        if (list != null && list.Count() > 0)
        {
            // Deserialize cached value to output type if necessary
            List<TOutput> outputList;

            if (hashSetCacheAttribute.CachedType == hashSetCacheAttribute.OutputType)
            {
                outputList = list as List<TOutput>;
            }
            else
            {
                outputList = list.Select(ci => (TOutput)Activator.CreateInstance(typeof(TOutput), ci!)!).ToList();
                outputList.ForEach(oi => _changeTracker.Track(oi!));
            }

            LogTimer(invocation, SourceType.Cache);
            return outputList;
        }
        else
        {
            proceedInfo.Invoke();

            // Await the result of the original call.
            List<TOutput> outputList = await (dynamic)invocation.ReturnValue;

            // Insert in to cache
            List<TCached> cachedList;

            // Same conversion rule as the plain-key list path; the stored list then overwrites the
            // field as a whole.
            if (outputList.Count > 0 && outputList.All(oi => oi is IDtoable<TDto>))
            {
                cachedList = outputList
                    .Select(oi => ((IDtoable<TDto>)oi).CreateDto() as ICacheableDto)
                    .Cast<TCached>().ToList();
            }
            else
            {
                cachedList = outputList as List<TCached>;
            }

            await hashSet.SetDtoListAsync(dtoKey, cachedList!, cancellationToken);

            LogTimer(invocation, SourceType.Database);
            return outputList;
        }
    }

    /// <summary>
    /// Re-invokes the intercepted method on the invocation target with a copied argument array
    /// whose useLocal is set to true. The original arguments stay untouched. The method must return
    /// Task&lt;TOutput&gt;, or the cast throws.
    /// </summary>
    private Task<TOutput> GetFromChangeTracker<TOutput>(IInvocation invocation)
    {
        var indexOfUseLocal = Array.FindIndex(invocation.MethodInvocationTarget.GetParameters(), p => p.Name == "useLocal");

        if (indexOfUseLocal == -1)
        {
            // Any intercepted method whose output is an entity must declare a parameter named
            // useLocal, matched by name on the target method.
            throw new CacheException("useLocal parameter required for repository methods.");
        }

        var invocationArgsClone = ((IEnumerable<object>)invocation.Arguments).ToArray(); // Don't want to hit cache or database so pass useLocal as true.
        // A useLocal that is already true, or an argument that is not a bool, is passed through
        // unchanged.
        if (invocationArgsClone[indexOfUseLocal] is bool useLocal)
        {
            if (!useLocal)
            {
                invocationArgsClone[indexOfUseLocal] = true;
            }
        }

        return (Task<TOutput>)invocation.Method.Invoke(invocation.InvocationTarget, invocationArgsClone);
    }

    /// <summary>
    /// Looks the attribute up on the target's implementation when available, so attributes on the
    /// class method are found; inherit is true, so overridden base methods count too.
    /// </summary>
    private CacheableMethodAttribute GetCacheMethodAttribute(IInvocation invocation)
    {
        var methodInfo = invocation.MethodInvocationTarget;

        if (methodInfo == null)
        {
            methodInfo = invocation.Method; // Can only get via InvocationTarget if you pass it through constructor.
        }

        return Attribute.GetCustomAttribute(methodInfo, typeof(CacheableMethodAttribute), true) as CacheableMethodAttribute;
    }

    private HashSetCacheMethodAttribute GetHashSetCacheMethodAttribute(IInvocation invocation)
    {
        var methodInfo = invocation.MethodInvocationTarget;

        if (methodInfo == null)
        {
            methodInfo = invocation.Method; // Can only get via InvocationTarget if you pass it through constructor.
        }

        return Attribute.GetCustomAttribute(methodInfo, typeof(HashSetCacheMethodAttribute), true) as HashSetCacheMethodAttribute;
    }

    /// <summary>
    /// Records elapsed time since CacheTelemetry.Start under the given source. The same figure is
    /// logged twice, as TotalMilliseconds and CacheMs, with a source label derived from the enum.
    /// </summary>
    private void LogTimer(IInvocation invocation, SourceType sourceType = SourceType.Cache)
    {
        var source = sourceType.GetDisplayName();
        // Maps Cache to Redis and Database to Database; every other source, here only
        // ChangeTracker, is labelled ChangeTracker.
        var cacheSource = sourceType == SourceType.Cache ? "Redis" : (sourceType == SourceType.Database ? "Database" : "ChangeTracker");
        var elapsedMs = CacheTelemetry.Record("CacheInterceptor", sourceType);

        if (_willLogDebug)
        {
            _logger.Debug("CacheInterceptor: {Namespace}.{Method} {Source} took {TotalMilliseconds} ms. CacheSource={CacheSource} CacheMs={CacheMs}", invocation.TargetType.FullName, invocation.Method.Name, source, elapsedMs, cacheSource, elapsedMs);
        }
    }

    private bool IsDtoableOutputType(Type type)
    {
        // Checks whether the output type (or its element type for collections) implements
        // two of the interfaces IDtoable<> and IEntity.

        if (typeof(System.Collections.IEnumerable).IsAssignableFrom(type))
        {
            // For a collection such as List<Y>, the check runs on Y, the first generic argument.
            type = type.GetGenericArguments().First();
        }

        var interfaces = type.GetInterfaces();

        int count = interfaces.Count(i => (i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDtoable<>)) || i.UnderlyingSystemType == typeof(IEntity));
        // Requiring exactly two matches means Y must implement IDtoable<> and IEntity together; a
        // type with only one of them gets the EmptyEntity placeholder.
        return count == 2;
    }
}
