using Weltetor.Wildcat.Shared.Cache;
using Weltetor.Wildcat.Shared.Cache.Services;
using Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;
using Weltetor.Wildcat.Shared.Cache.Services.ResponseCache;
using Weltetor.Wildcat.Shared.Databases.Redis.Models;
using Weltetor.Wildcat.Shared.Databases.Redis.Services;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.Services;
using Autofac;
using Autofac.Extensions.DependencyInjection;
using Autofac.Features.AttributeFilters;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StackExchange.Redis;

namespace Weltetor.Wildcat.Shared.Databases.Redis;

public static class RedisExtensions
{
    /// <summary>
    /// The most keys sent per StringGetAsync call or per pipelined round of sets in the batch
    /// methods.
    /// </summary>
    private const int _batchSize = 1000;
    
    /// <summary>
    /// The factory is a singleton keyed by RedisConnectionType.Cache, so one factory per container
    /// serves every lifetime scope. WithAttributeFiltering lets constructor parameters with key
    /// filter attributes resolve keyed registrations such as this one.
    /// </summary>
    public static ContainerBuilder AddRedisCache
    (
        this ContainerBuilder builder,
        IConfiguration configuration,
        bool enableMediatRRequestCaching = false
    )
    {
        // Register Redis cache database
        builder.RegisterType<RedisCacheDatabase>()
            .As<ICacheDatabase>()
            .WithAttributeFiltering()
            .InstancePerLifetimeScope();
        
        // Register Redis cache database connection factory
        builder.RegisterType<RedisConnectionFactory>()
            .Keyed<IRedisConnectionFactory>(RedisConnectionType.Cache)
            .SingleInstance();
        
        // Register cache key service
        builder.RegisterType<RedisCacheKeyService>()
            .As<ICacheKeyService>()
            .InstancePerLifetimeScope();

        // Register the cache services, to setup extensions, etc
        builder.RegisterCacheServices(enableMediatRRequestCaching, configuration);
        
        // Return the builder
        return builder;
    }
    
    /// <summary>
    /// Every read and write in this class uses these settings. Changing them changes the stored
    /// JSON, and existing entries may stop deserializing.
    /// </summary>
    private static readonly JsonSerializerSettings _jsonSerializerSettings = RedisJsonSerializerSettings.Newtonsoft;

    /// <summary>
    /// Empty items are skipped, so the result can be shorter than the list.
    /// </summary>
    public static async Task<List<T>> DeserializeAllAsync<T>
    (
        this ICacheList cacheList,
        CancellationToken cancellationToken
    )
    {
        var list = new List<T>();
        await foreach (string item in cacheList.WithCancellation(cancellationToken))
        {
            if (!string.IsNullOrEmpty(item))
            {
                var obj = JsonConvert.DeserializeObject<T>(item, _jsonSerializerSettings);
                list.Add(obj);
            }
        }

        return list;
    }

    public static async Task SerializeAddAsync<T>(this ICacheList cacheList, IEnumerable<T> objects)
    {
        await cacheList.AddAsync(objects.Select(obj => JsonConvert.SerializeObject(obj, _jsonSerializerSettings)));
    }

    public static async Task<T?> DeserializeGetAsync<T>(this ICacheList cacheList, int index)
    {
        var value = await cacheList.GetAsync(index);

        // A missing entry and an empty entry both return default.
        if (string.IsNullOrEmpty(value))
        {
            return default;
        }

        return JsonConvert.DeserializeObject<T>(value, _jsonSerializerSettings);
    }

    public static async Task SerializePushAsync<T>(this ICacheList cacheList, T obj)
    {
        var value = JsonConvert.SerializeObject(obj, _jsonSerializerSettings);
        await cacheList.PushAsync(value);
    }

    /// <summary>
    /// Upon success returns the list of dtos associated with the hashset. Else returns null.
    /// </summary>
    /// <param name="hashSet">The hashset</param>
    /// <param name="key">The key name for this hashset. This key, plus the index, as well as the termination-key 'key + Count' is used for this multi-value hashset. </param>
    /// <param name="versionCheck">The version you expect the dto to have. If it doesn't match, null is returned.</param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    public static async Task<IEnumerable<T>?> GetDtoListAsync<T>
    (
        this ICacheHashSet hashSet, 
        string key,
        Version? versionCheck = null,
        CancellationToken cancellationToken = default
    ) where T : ICacheableDto
    {
        // Layout written by SetDtoListAsync: for key "Users", items sit under "Users0" to
        // "UsersN-1", the count under "UsersCount" and the type version under "UsersVersion".
        // Entries are raw DTO JSON, not wrapped in RedisDtoContainer.
        var countKey = key + "Count";
        
        // Check the count of the entries
        var countStr = await hashSet.GetValueAsync(countKey).ConfigureAwait(false);
        // A missing or unreadable count counts as a miss.
        if (!int.TryParse(countStr, out var count))
        {
            return null;
        }
        
        // Check the version info
        var versionKey = key + "Version";
        var versionStr = await hashSet.GetValueAsync(versionKey).ConfigureAwait(false);
        // A missing or unparsable version fails the check only when versionCheck is given.
        if (versionCheck is not null && (!Version.TryParse(versionStr, out var versionInHash) || versionInHash != versionCheck))
        {
            return null;
        }

        // Build the keys
        var keys = new string[count];
        for (var idx = 0; idx < count; idx++)
        {
            keys[idx] = $"{key}{idx}";
        }

        // Get all the values
        var dtoList = new List<T>(count);
        var valueList = await hashSet.GetValuesAsync(keys).ConfigureAwait(false);
        foreach (var valueStr in valueList)
        {
            // One missing entry makes the whole list a miss. A partial list is never returned.
            if (string.IsNullOrEmpty(valueStr))
            {
                return null;
            }
            
            var dto = JsonConvert.DeserializeObject<T>(valueStr, _jsonSerializerSettings)!;
            dtoList.Add(dto);
        }

        return dtoList;
    }

    /// <summary>
    /// Get a dto from the hashset
    /// </summary>
    public static async Task<T?> GetDtoValueAsync<T>
    (
        this ICacheHashSet hashset, 
        string key,
        Version? versionCheck = null,
        CancellationToken cancellationToken = default
    ) where T : ICacheableDto
    {
        var valueStr = await hashset.GetValueAsync(key).ConfigureAwait(false);
        if (string.IsNullOrEmpty(valueStr))
        {
            return default;
        }
        
        // Single values are wrapped in RedisDtoContainer, which carries the version. A version
        // mismatch returns default, the same as a miss.
        var container = JsonConvert.DeserializeObject<RedisDtoContainer<T>>(valueStr, _jsonSerializerSettings)!;
        return versionCheck is null || container.GetVersion() == versionCheck ? container.Data : default;
    }

    public static async Task SetDtoValueAsync<T>
    (
        this ICacheHashSet hashset, 
        string key, 
        T data,
        CancellationToken cancellationToken = default
    ) where T : ICacheableDto
    {
        var container = new RedisDtoContainer<T>(data);
        await hashset.SetValueAsync(key, JsonConvert.SerializeObject(container, _jsonSerializerSettings)).ConfigureAwait(false);
    }

    public static async Task<int> SetDtoListAsync<T>
    (
        this ICacheHashSet hashset, 
        string key, 
        IEnumerable<T> dataList,
        CancellationToken cancellationToken = default
    ) where T : ICacheableDto
    {
        // The version stored next to the list comes from T's Redis database attribute.
        // GetDtoListAsync compares it with versionCheck.
        var databaseModelProperties = typeof(T).GetDatabaseAttributeByType(DatabaseType.Redis);
        
        var items = dataList
            .ToList()
            .Select((value, index) => new KeyValuePair<string, string>(
                $"{key}{index}", 
                JsonConvert.SerializeObject(value, _jsonSerializerSettings)));

        // The stored count is whatever AddMultipleAsync returns, and readers fetch exactly that
        // many fields. Fields past it from an earlier, longer list stay in the hash but are not
        // read.
        var count = await hashset.AddMultipleAsync(items).ConfigureAwait(false);
        await hashset.SetValueAsync(key + "Count", count.ToString()).ConfigureAwait(false);
        await hashset.SetValueAsync(key + "Version", databaseModelProperties.GetVersion().ToString()).ConfigureAwait(false);

        return count;
    }

    /// <summary>
    /// Returns true if successful, or dto is null
    /// </summary>
    /// <param name="cacheDatabase">The cache database</param>
    /// <param name="key">The cache key will be akin to CacheKeyNames.Scope + CacheKeyNames.XXXDto + id + CacheKeyNames.Version</param>
    /// <param name="dto">The dto to store, or null.</param>
    /// <param name="timeToLive">The amount of time to keep the cache. Null means the cache will be stored forever.</param>
    /// <param name="replaceIfExists">True to replace the value if an existing key exists</param>
    /// <typeparam name="T">The DTO type</typeparam>
    /// <returns>True if the DTO was set, false if not</returns>
    /// <remarks>Note that this saves keys as [MachineName]:[ServiceName]:[Key], so that when you access the cache on your local dev machine it will not collide with what others are doing.</remarks>
    public static async Task<bool> SetDtoAsync<T>
    (
        this ICacheDatabase cacheDatabase,
        string key,
        T dto,
        TimeSpan? timeToLive,
        bool replaceIfExists
    ) where T : ICacheableDto
    {
        // A null timeToLive passes this check, because a lifted comparison with null is false, and
        // it is passed on as null.
        if (timeToLive <= TimeSpan.Zero)
        {
           throw new ArgumentException("timeToLive must be greater than zero");
        }
        
        var container = new RedisDtoContainer<T>(dto);
        var result = await cacheDatabase.GetString(key, timeToLive)
            .SetValueAsync(JsonConvert.SerializeObject(container, _jsonSerializerSettings), replaceIfExists, false)
            .ConfigureAwait(false);
        
        return result;
    }
    
    /// <summary>
    /// Returns true if successful, or dto is null
    /// </summary>
    /// <param name="cacheDatabase">The cache database</param>
    /// <param name="key">The cache key will be akin to CacheKeyNames.Scope + CacheKeyNames.XXXDto + id + CacheKeyNames.Version</param>
    /// <param name="dto">The dto to store, or null.</param>
    /// <param name="timeToLive">The amount of time to keep the cache. Null means the cache will be stored forever.</param>
    /// <param name="replaceIfExists">True to replace the value if an existing key exists</param>
    /// <typeparam name="T">The DTO type</typeparam>
    /// <returns>True if the DTO was set, false if not</returns>
    public static async Task<bool> SetGlobalDtoAsync<T>
    (
        this ICacheDatabase cacheDatabase,
        string key,
        T dto,
        TimeSpan? timeToLive,
        bool replaceIfExists
    ) where T : ICacheableDto
    {
        // As in SetDtoAsync, a null timeToLive passes this check.
        if (timeToLive <= TimeSpan.Zero)
        {
            throw new ArgumentException("timeToLive must be greater than zero");
        }
        
        var container = new RedisDtoContainer<T>(dto);
        var result = await cacheDatabase.GetGlobalString(key, timeToLive)
            .SetValueAsync(JsonConvert.SerializeObject(container, _jsonSerializerSettings), replaceIfExists, false)
            .ConfigureAwait(false);
        
        return result;
    }

    public static async Task<T?> GetDtoAsync<T>(this ICacheDatabase cacheDatabase, string key, Version validateVersion) where T : ICacheableDto
    {
        var result = await cacheDatabase
            .GetString(key)
            .GetValueAsync();
        
        if (string.IsNullOrEmpty(result))
        {
            return default;
        }
        
        var container = JsonConvert.DeserializeObject<RedisDtoContainer<T>>(result, _jsonSerializerSettings)!;
        return validateVersion is null || container.GetVersion() == validateVersion ? container.Data : default;
    }

    /// <summary>
    /// Get a batch of DTOs from cache in a single Redis round-trip.
    /// Keys that are not found map to null in the returned dictionary.
    /// Version mismatches also map to null.
    /// </summary>
    /// <param name="cacheDatabase">The cache database (must be Redis-backed)</param>
    /// <param name="keys">The cache keys to fetch</param>
    /// <param name="validateVersion">Expected version; mismatch = cache miss</param>
    /// <typeparam name="T">The DTO type</typeparam>
    /// <returns>Dictionary mapping each requested key to the cached DTO, or null</returns>
    public static async Task<Dictionary<string, T?>> GetDtosBatchAsync<T>
    (
        this ICacheDatabase cacheDatabase,
        IReadOnlyList<string> keys,
        Version? validateVersion
    ) where T : ICacheableDto
    {
        // The raw IDatabase is used, so the RootKey is added by hand below. The result is keyed by
        // the caller's unprefixed keys, and duplicate input keys share one entry.
        if (cacheDatabase is not RedisCacheDatabase redisDb)
        {
            throw new ApplicationException("cacheDatabase is not a RedisCacheDatabase");
        }

        var results = new Dictionary<string, T?>(keys.Count);
        if (keys.Count == 0)
        {
            return results;
        }

        var db = redisDb.GetDatabase();
        var rootKey = cacheDatabase.RootKey;

        // Process in batches of 1,000 to avoid overwhelming Redis
        var offset = 0;
        // Example: 2,500 keys run as three StringGetAsync calls of 1,000, 1,000 and 500. Adding
        // the full batch size only overshoots on the last round, which ends the loop.
        while (offset < keys.Count)
        {
            var batchCount = Math.Min(_batchSize, keys.Count - offset);
            var redisKeys = new RedisKey[batchCount];
            for (var i = 0; i < batchCount; i++)
            {
                redisKeys[i] = rootKey + keys[offset + i];
            }

            var redisValues = await db.StringGetAsync(redisKeys).ConfigureAwait(false);

            for (var i = 0; i < batchCount; i++)
            {
                var originalKey = keys[offset + i];
                var valueStr = redisValues[i];

                // Missing keys, JSON that deserializes to null and version mismatches all map to
                // null, so callers cannot tell them apart.
                if (valueStr.IsNullOrEmpty)
                {
                    results[originalKey] = default;
                    continue;
                }

                var container = JsonConvert.DeserializeObject<RedisDtoContainer<T>>(valueStr.ToString(), _jsonSerializerSettings);
                if (container is null)
                {
                    results[originalKey] = default;
                    continue;
                }

                results[originalKey] = validateVersion is null || container.GetVersion() == validateVersion
                    ? container.Data
                    : default;
            }

            offset += _batchSize;
        }

        return results;
    }

    /// <summary>
    /// Set a batch of DTOs in cache using pipelining (dispatch all SETEXs, then await all completions).
    /// Uses batches of 1,000 per round-trip.
    /// </summary>
    /// <param name="cacheDatabase">The cache database (must be Redis-backed)</param>
    /// <param name="items">Key-value pairs of cache key → DTO to store</param>
    /// <param name="timeToLive">Time-to-live for all entries</param>
    /// <param name="replaceIfExists">True to overwrite existing keys</param>
    /// <typeparam name="T">The DTO type</typeparam>
    public static async Task SetDtosBatchAsync<T>
    (
        this ICacheDatabase cacheDatabase,
        IReadOnlyDictionary<string, T> items,
        TimeSpan? timeToLive,
        bool replaceIfExists = true
    ) where T : ICacheableDto
    {
        // A null timeToLive passes this check, and StringSetAsync then sets the keys without
        // expiry.
        if (timeToLive <= TimeSpan.Zero)
        {
            throw new ArgumentException("timeToLive must be greater than zero");
        }

        if (cacheDatabase is not RedisCacheDatabase redisDb)
        {
            throw new ApplicationException("cacheDatabase is not a RedisCacheDatabase");
        }

        if (items.Count == 0)
        {
            return;
        }

        var db = redisDb.GetDatabase();
        var rootKey = cacheDatabase.RootKey;
        // With replaceIfExists false, existing keys are skipped, and this method does not report
        // which ones.
        var when = replaceIfExists ? When.Always : When.NotExists;

        // Process in batches of 1,000: dispatch all commands, then await all completions
        var entries = items.ToList();
        for (var offset = 0; offset < entries.Count; offset += _batchSize)
        {
            var batchCount = Math.Min(_batchSize, entries.Count - offset);
            var tasks = new Task[batchCount];

            // Every set in a batch is sent before any is awaited, so StackExchange.Redis pipelines
            // them on the connection. At most 1,000 are in flight at once.
            for (var i = 0; i < batchCount; i++)
            {
                var entry = entries[offset + i];
                var container = new RedisDtoContainer<T>(entry.Value);
                var jsonValue = JsonConvert.SerializeObject(container, _jsonSerializerSettings);
                tasks[i] = db.StringSetAsync(rootKey + entry.Key, jsonValue, timeToLive, when);
            }

            // A failed set faults WhenAll only after the whole batch has been sent. Earlier
            // batches stay written.
            await Task.WhenAll(tasks).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Get a global dto from the cache
    /// </summary>
    public static async Task<T?> GetGlobalDtoAsync<T>(this ICacheDatabase cacheDatabase, string key, Version validateVersion) where T : ICacheableDto
    {
        var result = await cacheDatabase
            .GetGlobalString(key)
            .GetValueAsync();
        
        if (string.IsNullOrEmpty(result))
        {
            return default;
        }
        
        var container = JsonConvert.DeserializeObject<RedisDtoContainer<T>>(result!, _jsonSerializerSettings)!;
        return validateVersion is null || container.GetVersion() == validateVersion ? container.Data : default;
    }

    public static async Task<ICacheableResponse?> GetRequestResponseAsync
    (
        this ICacheDatabase cacheDatabase,
        bool isGlobal,
        string key,
        ITypeService typeService
    )
    {
        var result = await (isGlobal
                ? cacheDatabase.GetGlobalString(key)
                : cacheDatabase.GetString(key))
            .GetValueAsync();
        
        if (string.IsNullOrEmpty(result))
        {
            return null;
        }

        // The container stores the response's full type name so the object can be rebuilt. A name
        // typeService cannot resolve counts as a miss.
        var container = JsonConvert.DeserializeObject<RedisRequestResponseContainer>(result!, _jsonSerializerSettings)!;
        var type = typeService.GetTypeByFullName(container.Type);
        if (type is null)
        {
            return null;
        }

        var response = container.Data.ToObject(type);
        // A resolved type that does not implement ICacheableResponse also yields null.
        return response as ICacheableResponse;
    }

    public static async Task SetRequestResponseAsync
    (
        this ICacheDatabase cacheDatabase,
        string key,
        ICacheableResponse response,
        TimeSpan? timeToLive,
        bool replaceIfExists
    )
    {
        if (timeToLive <= TimeSpan.Zero)
        {
            throw new ArgumentException("timeToLive must be greater than zero");
        }
        
        var container = new RedisRequestResponseContainer(response);
        await cacheDatabase.GetString(key, timeToLive)
            .SetValueAsync(JsonConvert.SerializeObject(container, _jsonSerializerSettings), replaceIfExists, true);
    }

    /// <summary>
    /// Calls a server-side Redis function named cyclic_increment through FCALL. This needs Redis
    /// functions support and that function loaded on the server. The reply is read as a 64-bit
    /// integer.
    /// </summary>
    public static async Task<long> CyclicIncrementAsync
    (
        this ICacheHashSet cacheHashset,
        string field,
        long delta,
        long startValue,
        long endValue,
        CancellationToken cancellationToken = default
    )
    {
        if (cacheHashset is not RedisHashSet redisHashset)
        {
            throw new ApplicationException("cacheHashset is not a RedisHashSet");
        }

        var res = (long)await redisHashset.GetDatabase().ExecuteAsync(
            "FCALL",
            "cyclic_increment", // function name
            1, // number of next keys in this call
            redisHashset.Key, // redis key
            field, // field in the key (the hash)
            delta, // argument: value to add to the field
            startValue, // argument: lower limit, inclusive
            endValue // argument: upper limit, inclusive
        ).ConfigureAwait(false);
        
        return res;
    }

    public static Task<RedisResult> ExecuteFunctionAsync
    (
        this ICacheDatabase cacheDatabase,
        string functionName,
        IReadOnlyList<string> keys,
        IReadOnlyList<string> arguments
    )
    {
        if (cacheDatabase is not RedisCacheDatabase redisDb)
        {
            throw new ApplicationException("cacheDatabase is not a RedisCacheDatabase");
        }
        
        // FCALL takes the function name, the key count, the keys, then the arguments. Keys are
        // passed as given, and no RootKey is added here.
        var args = new List<object> { functionName, keys.Count.ToString() };
        args.AddRange(keys);
        args.AddRange(arguments);
        
        // Execute Redis function
        return redisDb.GetDatabase().ExecuteAsync(
            "FCALL",
            args.ToArray());
    }
    
    public static Task<long> HashFieldsDeleteAsync
    (
        this ICacheDatabase cacheDatabase,
        string key,
        IReadOnlyList<string> fields
    )
    {
        if (cacheDatabase is not RedisCacheDatabase redisDb)
        {
            throw new ApplicationException("cacheDatabase is not a RedisCacheDatabase");
        }

        var hashFields = fields.Select(f => (RedisValue)f).ToArray();
        // The key goes to HashDeleteAsync as given, with no RootKey added here. The result is the
        // number of fields removed.
        return redisDb.GetDatabase().HashDeleteAsync(key, hashFields);
    }
}

/// <summary>
/// TypeNameHandling.Auto writes a $type property when a value's runtime type differs from its
/// declared type and reads it back on load, so polymorphic members keep their type through a round
/// trip.
/// </summary>
internal static class RedisJsonSerializerSettings
{
    internal static readonly JsonSerializerSettings Newtonsoft = new()
    {
        TypeNameHandling = TypeNameHandling.Auto
    };

    internal static readonly System.Text.Json.JsonSerializerOptions SystemTextJson = new()
    {
        PropertyNameCaseInsensitive = true
    };
}
