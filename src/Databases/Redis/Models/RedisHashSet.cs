using System.Runtime.CompilerServices;
using Weltetor.Wildcat.Shared.Cache.Services;
using CacheDatabase = Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;
using StackExchange.Redis;

namespace Weltetor.Wildcat.Shared.Databases.Redis.Models;

public class RedisHashSet : RedisCollection, CacheDatabase.ICacheHashSet
{
    private readonly IDatabase _database;
    private readonly string _key;
    private readonly TimeSpan? _timeToLive;

    internal RedisHashSet(IDatabase redisDatabase, string key, TimeSpan? timeToLive)
    {
        _database = redisDatabase;
        _key = key;
        _timeToLive = timeToLive;
    }

    public const int DEFAULT_PAGE_SIZE = 1000;

    public string Key => _key;

    public CacheDatabase.CacheKeyTypes KeyType => CacheDatabase.CacheKeyTypes.HashSet;

    public IDatabase GetDatabase() => _database;

    public async Task<bool> ContainsKeyAsync(string key)
        => await _database.HashExistsAsync(_key, key).ConfigureAwait(false);

    public async Task<string?> GetValueAsync(string key)
    {
        var value = await _database.HashGetAsync(_key, key).ConfigureAwait(false);
        return value == RedisValue.Null ? null : value.ToString();
    }

    public async Task SetValueAsync(string key, string data, bool replaceIfExists)
    {
        try
        {
            var when = replaceIfExists ? When.Always : When.NotExists;
            // With FireAndForget the call completes before the server replies, so a NotExists
            // write that is skipped gives no sign to the caller.
            await _database.HashSetAsync(_key, key, data, when, CommandFlags.FireAndForget).ConfigureAwait(false);
        }
        finally
        {
            // Renewing in finally keeps the expiry moving even if the write throws, so a key is
            // not left without its time to live after a partial failure.
            RefreshExpire();
        }
    }

    /// <summary>
    /// Removing a field does not renew the expiry.
    /// </summary>
    public Task RemoveAsync(string key) => _database.HashDeleteAsync(_key, key, CommandFlags.FireAndForget);

    public async Task<int> AddMultipleAsync(IEnumerable<KeyValuePair<string, string>> items)
    {
        HashEntry[] hashValues = items.Select(i => new HashEntry(i.Key, i.Value)).ToArray();
        try
        {
            await _database.HashSetAsync(_key, hashValues).ConfigureAwait(false);
        }
        finally
        {
            // An empty items array still renews the expiry. The returned count is the number of
            // entries sent, not the number of new fields.
            RefreshExpire();
        }
        return hashValues.Length;
    }

    public Task<long> GetLengthAsync()
        => _database.HashLengthAsync(_key);

    public async Task<IReadOnlyDictionary<string, string>> GetAllAsync(CancellationToken cancellationToken)
    {
        Dictionary<string, string> data = [];
        await foreach (var entry in ScanEntriesAsync(cancellationToken: cancellationToken).ConfigureAwait(false))
        {
            // The indexer keeps the last value seen; a hash scan can return the same field twice if the
            // hash is rehashed while the scan runs.
            data[entry.Key] = entry.Value;
        }

        return data;
    }

    /// <summary>
    /// Gets the values stored in the hash for the specified keys
    /// </summary>
    public async Task<List<string>> GetValuesAsync(IEnumerable<string> keys)
    {
        var values = await _database.HashGetAsync(_key, keys.Select(k => (RedisValue)k).ToArray())
            .ConfigureAwait(false);

        return values
            .Select(rv => rv.HasValue ? rv.ToString() : null!)
            .ToList();
    }

    /// <summary>
    /// Gets all key-value pairs for the specified keys from the hash
    /// </summary>
    /// <param name="keys">The keys whose key-value pairs should be retrieved</param>
    /// <returns>A dictionary containing key-value pairs for the specified keys</returns>
    public async Task<IReadOnlyDictionary<string, string>> GetKeyValuePairsAsync(IEnumerable<string> keys)
    {
        var keyArray = keys.ToArray();
        var values = await _database.HashGetAsync(_key, keyArray.Select(k => (RedisValue)k).ToArray())
            .ConfigureAwait(false);

        // Pair each key with its corresponding value
        return keyArray.Zip(values, (k, v) => new { Key = k, Value = v })
            .ToDictionary(x => x.Key, x => x.Value.HasValue ? x.Value.ToString() : null!);
    }

    /// <summary>
    /// Atomically gets or sets a hash field value using a Lua script.
    /// Returns existing value if field exists, otherwise sets and returns the new value.
    /// </summary>
    public async Task<string> GetSetValueAsync(string key, string value)
    {
        // The script reads and writes the field in one server-side step, so two callers racing on
        // the same field both get the value that was stored first. The expiry is renewed even when
        // nothing was written.
        var result = (string)await _database.ScriptEvaluateAsync(
                  _getOrSetHashField,
                  new { key = (RedisKey)_key, field = (RedisValue)key, value = (RedisValue)value })
              .ConfigureAwait(false);

        RefreshExpire();
        return result;
    }

    /// <summary>
    /// Lua script to atomically get or set a hash field.
    /// Returns the existing field value if it exists, otherwise sets and returns the new value.
    /// </summary>
    private static readonly LuaScript _getOrSetHashField = LuaScript.Prepare(@"
            local key = @key
            local field = @field
            local value = @value
            local val = redis.call('HGET', key, field)
            if not val then
                redis.call('HSET', key, field, value)
                return value
            end
            return val");

    public Task<bool> ExistsAsync() => _database.KeyExistsAsync(_key);

    public Task<DateTime?> GetExpireTimeAsync() => _database.KeyExpireTimeAsync(_key);

    public Task SetExpireTimeAsync(TimeSpan? ttl) => _database.KeyExpireAsync(_key, ttl);

    public Task DeleteAsync(bool fireAndForget = true) => _database.KeyDeleteAsync(_key,
        fireAndForget ? CommandFlags.FireAndForget : CommandFlags.None);

    /// <summary>
    /// The string shares this hash's key and time to live and addresses one field within it.
    /// </summary>
    public CacheDatabase.ICacheString GetString(string key) => new RedisString(_database, _key, _timeToLive, key);

    public IAsyncEnumerator<KeyValuePair<string, string>> GetAsyncEnumerator(
        CancellationToken cancellationToken = default)
    {
        return GetAsyncStream();

        async IAsyncEnumerator<KeyValuePair<string, string>> GetAsyncStream()
        {
            // WithCancellation passes the token to the scan; the extra check also stops between
            // entries that were already fetched in one page.
            await foreach (var entry in
                           ScanEntriesAsync(cancellationToken: cancellationToken).WithCancellation(cancellationToken))
            {
                cancellationToken.ThrowIfCancellationRequested();
                yield return entry;
            }
        }
    }

    /// <summary>
    /// Scans hash entries lazily with Redis-side pattern matching and server-side batch fetching.
    /// Returns an async enumerable that fetches data in batches as you iterate.
    /// </summary>
    public async IAsyncEnumerable<KeyValuePair<string, string>> ScanEntriesAsync(string pattern = "*",
        [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        // Each page asks the server for about 1000 fields, so a hash of 2500 fields takes three or
        // more round trips as iteration goes on.
        await foreach (var entry in _database.HashScanAsync(
                           _key,
                           pattern,
                           DEFAULT_PAGE_SIZE,
                           flags: CommandFlags.None
                  ).WithCancellation(cancellationToken).ConfigureAwait(false))
        {
            yield return new KeyValuePair<string, string>(entry.Name.ToString(), entry.Value.ToString());
        }
    }

    /// <summary>
    /// Without a time to live the key keeps whatever expiry it already has. The renewal is sent
    /// without waiting, so its failure is never seen.
    /// </summary>
    private void RefreshExpire()
    {
        if (!_timeToLive.HasValue)
        {
            return;
        }
        _ = _database.KeyExpireAsync(_key, _timeToLive, CommandFlags.FireAndForget);
    }
}
