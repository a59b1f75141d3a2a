/*
 * Gives cache access to one Redis database taken from a connection built by the keyed connection
 * factory. Each key is resolved through the inherited GetPath, with a flag for global keys. Typed
 * handles (string, hash set, set, list, JSON) wrap the database and the resolved path, and a
 * time-to-live of zero or less is rejected. Key listing runs a SCAN cursor loop, and counting,
 * existence checks and pattern deletion all consume that listing. Deletes go out in batches of up
 * to 1000 keys, and can skip waiting for the server's reply.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;
using Weltetor.Wildcat.Shared.Databases.Redis.Models;
using Weltetor.Wildcat.Shared.Services;
using Autofac.Features.AttributeFilters;
using Microsoft.Extensions.Options;
using Serilog;
using StackExchange.Redis;
using CacheRedisConnectionOptions = Weltetor.Wildcat.Shared.Cache.ConfigurationOptions.CacheRedisConnectionOptions;

namespace Weltetor.Wildcat.Shared.Databases.Redis;

public class RedisCacheDatabase : RedisControlEntity, ICacheDatabase
{
    /// <summary>
    /// Largest number of keys sent in one delete command; it also sets the starting capacity of the
    /// pattern-delete buffer. The SCAN COUNT hint in GetAllKeys is a separate literal.
    /// </summary>
    private const int _batchSize = 1000;
    private readonly IDatabase _redisDatabase;
    private readonly ILogger _logger;
    private readonly RedisConnection _redisConnection;
    public RedisCacheDatabase([KeyFilter(RedisConnectionType.Cache)] IRedisConnectionFactory redisConnectionFactory, IOptions<CacheRedisConnectionOptions> options, ITypeService typeService, ILogger logger)
    {
        // RootKey and GetDatabase come from the concrete RedisConnection, so any other
        // IRedisConnection implementation fails here with ArgumentException.
        _redisConnection = redisConnectionFactory.CreateConnection(options.Value) as RedisConnection ?? throw new ArgumentException("IRedisConnection is not a RedisConnection");
        _redisDatabase = _redisConnection.GetDatabase();
        _logger = logger;
    }

    public override string RootKey => _redisConnection.RootKey;
    public IDatabase GetDatabase() => _redisDatabase;
    public ICacheHashSet GetHashSet(string key, TimeSpan? timeToLive) => GetHashSet(false, key, timeToLive);
    public ICacheHashSet GetHashSetGlobal(string key, TimeSpan? timeToLive) => GetHashSet(true, key, timeToLive);
    public ICacheSet GetSet(string key, TimeSpan? timeToLive) => GetSet(false, key, timeToLive);
    public ICacheSet GetSetGlobal(string key, TimeSpan? timeToLive) => GetSet(true, key, timeToLive);
    public IKeyMetadata GetKeyMetadata(string key, bool isGlobalKey) => new KeyMetaData(this, key, isGlobalKey);
    /// <summary>
    /// StackExchange.Redis treats a null expiry as removing any existing expiry from the key.
    /// </summary>
    public Task SetExpireAsync(string key, TimeSpan? timeSpan, bool isGlobalKey = false) => _redisDatabase.KeyExpireAsync(GetPath(key, isGlobalKey), timeSpan);
    /// <summary>
    /// Walks every SCAN page, so the time taken grows with the whole keyspace rather than with the
    /// number of matches. The pattern is always resolved as a non-global key.
    /// </summary>
    public async Task<long> GetCountByPatternAsync(string pattern, CancellationToken cancellationToken = default)
    {
        long count = 0;
        await foreach (string _ in GetAllKeys(pattern, false, cancellationToken))
            count++;

        return count;
    }
    /// <summary>
    /// Returns at the first yielded key, which stops the scan early. Empty pages whose cursor is
    /// not "0" keep the scan going.
    /// </summary>
    public async Task<bool> Any(string pattern, CancellationToken cancellationToken = default)
    {
        await foreach (string maybe in GetAllKeys(pattern, false, cancellationToken))
            return true;

        return false;
    }
    /// <summary>
    /// Example with 2500 matching keys: two full batches of 1000 are sent inside the loop and the
    /// remaining 500 after it. With fireAndForget the delete task is dropped and the batch length
    /// is added, so the total counts keys sent, not keys confirmed removed.
    /// </summary>
    public async Task<long> DeleteByPattern(string pattern, bool fireAndForget, CancellationToken cancellationToken)
    {
        Stopwatch stopwatch = Stopwatch.StartNew();
        long totalDeleted = 0;
        List<RedisKey> batch = new(_batchSize);

        await foreach (string key in GetAllKeys(pattern, false, cancellationToken))
        {
            // GetAllKeys returns non-global keys with RootKey stripped, so RootKey is added back
            // to build the real Redis key.
            batch.Add(RootKey + key);

            if (batch.Count < _batchSize)
                continue;

            if (fireAndForget)
            {
                // ToArray hands the command its own array, so the Clear below cannot change what
                // is sent.
                _ = _redisDatabase.KeyDeleteAsync(batch.ToArray());
                totalDeleted += batch.Count;
            }
            else
                totalDeleted += await _redisDatabase.KeyDeleteAsync(batch.ToArray()).ConfigureAwait(false);

            batch.Clear();
        }

        // Sends the final partial batch, or nothing when the number of matches was an exact
        // multiple of 1000 or zero.
        if (batch.Count > 0)
        {
            if (fireAndForget)
            {
                _ = _redisDatabase.KeyDeleteAsync(batch.ToArray());
                totalDeleted += batch.Count;
            }
            else
                totalDeleted += await _redisDatabase.KeyDeleteAsync(batch.ToArray()).ConfigureAwait(false);
        }
        
        stopwatch.Stop();   
        
        // Checking the level first skips building the log arguments when Debug logging is off.
        if (_logger.IsEnabled(Serilog.Events.LogEventLevel.Debug))
            _logger.Debug("Deleted {Count} keys from Redis with pattern: {Pattern} in {ElapsedMilliseconds} ms", totalDeleted, pattern, stopwatch.ElapsedMilliseconds);

        return totalDeleted;
    }
    /// <summary>
    /// When fireAndForget is set, the library returns a default result at once, so the result is
    /// false whether or not the key existed.
    /// </summary>
    public async Task<bool> DeleteByKey(string key, bool isGlobalKey, bool fireAndForget) => await _redisDatabase.KeyDeleteAsync(GetPath(key, isGlobalKey), fireAndForget ? CommandFlags.FireAndForget : CommandFlags.None).ConfigureAwait(false);
    public async Task<long> DeleteByKeys(string[] keys, bool isGlobalKey, bool fireAndForget, CancellationToken cancellationToken)
    {
        long deleted = 0;
        if (keys == null || keys.Length == 0)
            return 0;

        // Slices the array into windows: 2500 keys give i = 0, 1000 and 2000, with counts 1000,
        // 1000 and 500.
        for (int i = 0; i < keys.Length; i += _batchSize)
        {
            int count = Math.Min(_batchSize, keys.Length - i);
            RedisKey[] batch = new RedisKey[count];

            for (int j = 0; j < count; j++)
            {
                // Cancellation is checked per key while a batch is built, so batches already sent
                // stay deleted when it throws.
                cancellationToken.ThrowIfCancellationRequested();
                batch[j] = GetPath(keys[i + j], isGlobalKey);
            }

            if (fireAndForget)
            {
                _ = _redisDatabase.KeyDeleteAsync(batch);
                deleted += batch.Length;
            }
            else
                deleted += await _redisDatabase.KeyDeleteAsync(batch).ConfigureAwait(false);

        }
        return deleted;
    }
    public async Task<bool> IsExistAsync(string key, bool isGlobalKey) => await _redisDatabase.KeyExistsAsync(GetPath(key, isGlobalKey)).ConfigureAwait(false);
    public async Task<TimeSpan?> GetExpireTimeAsync(string key, bool isGlobalKey = false)
    {
        // Redis reports an absolute expiry time, or null when the key has no expiry or does not
        // exist; it is turned into time remaining from now.
        var tm = await _redisDatabase.KeyExpireTimeAsync(GetPath(key, isGlobalKey)).ConfigureAwait(false);
        if (tm == null)
            return null;

        return tm.Value - DateTime.UtcNow;
    }
    public async Task<CacheKeyTypes> GetCacheKeyTypeAsync(string key, bool isGlobalKey)
    {
        RedisType type = await _redisDatabase.KeyTypeAsync(GetPath(key, isGlobalKey)).ConfigureAwait(false);
        // Any other Redis type, such as a sorted set or stream, is also reported as None.
        return type switch
        {
            RedisType.String => CacheKeyTypes.String,
            RedisType.List => CacheKeyTypes.List,
            RedisType.Hash => CacheKeyTypes.HashSet,
            RedisType.Set => CacheKeyTypes.Set,
            RedisType.None => CacheKeyTypes.None,
            _ => CacheKeyTypes.None,
        };
    }

    public ICacheString GetString(string key, TimeSpan? timeToLive) => new RedisString(_redisDatabase, GetPath(key, false), timeToLive);
    public ICacheString GetGlobalString(string key, TimeSpan? timeToLive) => new RedisString(_redisDatabase, GetPath(key, true), timeToLive);
    public ICacheList GetList(string key, TimeSpan? timeToLive) => GetList(false, key, timeToLive);
    public ICacheList GetListGlobal(string key, TimeSpan? timeToLive) => GetList(true, key, timeToLive);
    public ICacheJson GetJson(string key, TimeSpan? timeToLive) => GetJson(false, key, timeToLive);
    public ICacheJson GetJsonGlobal(string key, TimeSpan? timeToLive) => GetJson(true, key, timeToLive);
    public async IAsyncEnumerable<string> GetAllKeys(string pattern = "*", bool isGlobalKey = false, [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        string matchPattern = GetPath(pattern, isGlobalKey);
        string cursor = "0";
        do
        {
            cancellationToken.ThrowIfCancellationRequested();
            // COUNT is only a hint to Redis about how much work to do per call, so a page may hold
            // fewer or more keys, or none at all.
            RedisResult scanResult = await _redisDatabase.ExecuteAsync("SCAN",
                cursor,
                "MATCH",
                matchPattern,
                "COUNT",
                "1000").ConfigureAwait(false);

            // SCAN replies with two elements: the next cursor and an array of the keys on this
            // page.
            RedisResult[] scanResultArray = (RedisResult[])scanResult!;

            cursor = (string)scanResultArray[0]!;
            RedisResult[] keys = (RedisResult[])scanResultArray[1]!;
            foreach (var key in keys)
            {
                // Non-global keys lose their first RootKey.Length characters, on the basis that
                // keys matched by a non-global pattern start with RootKey.
                if (isGlobalKey)
                    yield return (string)key!;
                else
                    yield return ((string)key!).Substring(RootKey.Length);
            }
        } while (cursor != "0");
    }


    protected ICacheHashSet GetHashSet(bool isGlobal, string key, TimeSpan? timeToLive)
    {
        // Lifted comparison: a null timeToLive gives false and passes through unchanged, while
        // TimeSpan.Zero or a negative value throws. GetList, GetSet and GetJson apply the same
        // rule.
        if (timeToLive <= TimeSpan.Zero)
            throw new ArgumentException("timeToLive must be greater than zero");

        return new RedisHashSet(_redisDatabase, GetPath(key, isGlobal), timeToLive);
    }
    protected ICacheList GetList(bool isGlobal, string key, TimeSpan? timeToLive)
    {
        if (timeToLive <= TimeSpan.Zero)
            throw new ArgumentException("timeToLive must be greater than zero");

        return new RedisList(_redisDatabase, GetPath(key, isGlobal), timeToLive);
    }
    protected ICacheSet GetSet(bool isGlobal, string key, TimeSpan? timeToLive)
    {
        if (timeToLive <= TimeSpan.Zero)
            throw new ArgumentException("timeToLive must be greater than zero");

        return new RedisSet(_redisDatabase, GetPath(key, isGlobal), timeToLive);
    }

    protected ICacheJson GetJson(bool isGlobal, string key, TimeSpan? timeToLive)
    {
        if (timeToLive <= TimeSpan.Zero)
            throw new ArgumentException("timeToLive must be greater than zero");

        return new RedisJson(_redisDatabase, GetPath(key, isGlobal), timeToLive);
    }

}
