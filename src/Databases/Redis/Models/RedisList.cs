/*
 * Wraps a single Redis list key behind the cache list interface, mapping each operation to a
 * StackExchange.Redis call, or to a Lua script for delete-by-index. Add, enqueue, push and set
 * re-apply the optional expiry after writing, so each of those writes extends the key's lifetime;
 * reads, pops and trims leave it as is. Enumeration pages through the list 100 items at a time
 * with LRANGE, and GetAllAsync collects that enumeration into one list. Get, pop and delete turn
 * empty strings from Redis into null, so an empty item and a missing one look the same to callers.
 */
using StackExchange.Redis;

namespace Weltetor.Wildcat.Shared.Databases.Redis.Models;

/// <summary>
/// Redis list implementation with FIFO queue functionality.
/// </summary>
public class RedisList : RedisCollection, Cache.Services.CacheDatabase.ICacheList
{
    private readonly StackExchange.Redis.IDatabase _database;
    private readonly string _key;
    /// <summary>
    /// When null, writes leave the key's expiry untouched; otherwise this span is applied again
    /// after each add, push and set.
    /// </summary>
    private TimeSpan? _ttl;

    internal RedisList(StackExchange.Redis.IDatabase database, string key, TimeSpan? timeout)
    {
        _database = database;
        _key = key;
        _ttl = timeout;
    }
    
    /// <inheritdoc cref="Cache.Services.CacheDatabase.ICacheObject.Key"/>
    public string Key => _key;
    
    /// <inheritdoc cref="Cache.Services.CacheDatabase.ICacheObject.KeyType"/>
    public Cache.Services.CacheDatabase.CacheKeyTypes KeyType => Cache.Services.CacheDatabase.CacheKeyTypes.List;
    
    /// <inheritdoc cref="Cache.Services.CacheDatabase.ICacheList.AddAsync(IEnumerable{string})"/>
    public async Task<long> AddAsync(IEnumerable<string> items)
    {
        if (items == null) 
            throw new ArgumentNullException(nameof(items));

        // One RPUSH appends all items at the tail in their given order and returns the list's new
        // length.
        var result = await _database.ListRightPushAsync(_key,
            items.Select(i => new RedisValue(i)).ToArray()).ConfigureAwait(false);

        // Expiry is set after the push because EXPIRE has no effect on a key that does not yet
        // exist.
        if (_ttl != null)
            await _database.KeyExpireAsync(_key, _ttl).ConfigureAwait(false);

        return result;
    }
    
    /// <inheritdoc cref="Cache.Services.CacheDatabase.ICacheList.ClearAsync"/>
    public async Task ClearAsync()
    {
        await _database.KeyDeleteAsync(_key).ConfigureAwait(false);
    }

    /// <summary>
    /// Redis has no remove-by-index command, so the script overwrites the element with a sentinel
    /// made from server time and then removes one occurrence of that sentinel. Other elements equal
    /// to the removed value stay in place. Running as one script keeps the read, overwrite and
    /// remove atomic. An out-of-range index, which may be negative to count from the tail, returns
    /// nil and changes nothing.
    /// </summary>
    private static readonly LuaScript _listDeleteByIndex = LuaScript.Prepare(@"
            local key = @key
            local idx = tonumber(@index)
            local element = redis.call('LINDEX', key, idx)
            if element then
                local t = redis.call('TIME')
                local sentinel = '__del:' .. t[1] .. ':' .. t[2] .. '__'
                redis.call('LSET', key, idx, sentinel)
                redis.call('LREM', key, 1, sentinel)
            end
            return element");

    /// <inheritdoc cref="Cache.Services.CacheDatabase.ICacheList.DeleteAsync(int)"/>
    public async Task<string?> DeleteAsync(int index)
    {
        var result = (await _database.ScriptEvaluateAsync(_listDeleteByIndex,
                new { key = (RedisKey)_key, index = (RedisValue)index }).ConfigureAwait(false))?.ToString();
        // Both a nil script result and an empty-string element become null.
        return string.IsNullOrEmpty(result) ? null : result;
    }
    
    /// <inheritdoc cref="Cache.Services.CacheDatabase.ICacheList.DequeueAsync"/> 
    public Task<string?> DequeueAsync() => 
        PopAsync();
    
    /// <inheritdoc cref="Cache.Services.CacheDatabase.ICacheList.EnqueueAsync"/>
    public async Task<long> EnqueueAsync(string item)
    {
        try
        {
            // With the LPOP in PopAsync, pushing at the tail makes this list first-in, first-out.
            return await _database.ListRightPushAsync(_key, item).ConfigureAwait(false);
        }
        finally
        {
            // The finally block re-applies expiry even when the push throws.
            if (_ttl != null)
                await _database.KeyExpireAsync(_key, _ttl).ConfigureAwait(false);
        }
    }
    
    /// <inheritdoc cref="Cache.Services.CacheDatabase.ICacheList.GetAllAsync()"/>
    public async Task<IReadOnlyList<string>> GetAllAsync(CancellationToken cancellationToken)
    {
        var result = new List<string>();
        // Runs through this class's own paged GetAsyncEnumerator.
        await foreach (var item in this.WithCancellation(cancellationToken))
            result.Add(item);
        return result.AsReadOnly();
    }

    /// <inheritdoc cref="Cache.Services.CacheDatabase.ICacheList.GetSpanAsync(long, long)"/>
    public async Task<IReadOnlyList<string>> GetSpanAsync(long start, long end)
    {
        var result = new List<string>();
        // Start and end are inclusive indexes, and negative values count from the tail; for
        // example, 0 and -1 return the whole list.
        var items = await _database.ListRangeAsync(_key, start, end).ConfigureAwait(false);
        foreach (var item in items)
            result.Add(item!);
        return result;
    }

    /// <inheritdoc cref="Cache.Services.CacheDatabase.ICacheList.GetAsync(int)"/>
    public async Task<string?> GetAsync(int index)
    {
        var result = (string?)await _database.ListGetByIndexAsync(_key, index).ConfigureAwait(false);
        return string.IsNullOrEmpty(result) ? null : result;
    }
    
    /// <inheritdoc cref="Cache.Services.CacheDatabase.ICacheList.GetAsyncEnumerator(CancellationToken)"/>
    public async IAsyncEnumerator<string> GetAsyncEnumerator(
        CancellationToken cancellationToken = default(CancellationToken))
    {
        const int CHUNK = 100;
        long offset = 0;

        while (true)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // The range is inclusive, so an offset of 200 requests indexes 200 through 299.
            var items = await _database.ListRangeAsync(_key, offset, offset + CHUNK - 1).ConfigureAwait(false);

            if (items is null || items.Length == 0)
                yield break;

            foreach (var item in items)
            {
                cancellationToken.ThrowIfCancellationRequested();
                yield return item.ToString()!;
            }

            // A short page marks the end: 250 items are read as 100, 100 and 50 with no fourth
            // request, while exactly 200 items need a third, empty read.
            if (items.Length < CHUNK)
                yield break;

            offset += CHUNK;
        }
    }

    /// <inheritdoc cref="Cache.Services.CacheDatabase.ICacheList.GetLengthAsync" />
    public Task<long> GetLengthAsync() => _database.ListLengthAsync(_key);
    
    /// <inheritdoc cref="Cache.Services.CacheDatabase.ICacheList.PopAsync"/>
    public async Task<string?> PopAsync()
    {
        // Takes from the head; a missing key yields a null value, which becomes null here, as does
        // an empty-string item.
        var item = await _database.ListLeftPopAsync(_key).ConfigureAwait(false);
        var o = item.ToString();
        return string.IsNullOrEmpty(o) ? null : o;
    }
    
    /// <inheritdoc cref="Cache.Services.CacheDatabase.ICacheList.PushAsync"/>
    public async Task<long> PushAsync(string item)
    {
        try
        {
            // Pushing at the head means a following PopAsync returns this item first.
            return await _database.ListLeftPushAsync(_key, item).ConfigureAwait(false);
        }
        finally
        {
            if (_ttl != null)
                await _database.KeyExpireAsync(_key, _ttl).ConfigureAwait(false);
        }
    }
    
    /// <inheritdoc cref="Cache.Services.CacheDatabase.ICacheList.SetAsync"/>
    public async Task<bool> SetAsync(string item, int index)
    {
        try
        {
            await _database.ListSetByIndexAsync(_key, index, item).ConfigureAwait(false);
        }
        catch
        {
            // LSET fails on an out-of-range index or a missing key, which is reported as false;
            // the finally block still runs.
            return false;
        }
        finally
        {
            if (_ttl != null)
                await _database.KeyExpireAsync(_key, _ttl).ConfigureAwait(false);
        }

        return true;
    }
    
    /// <inheritdoc cref="Cache.Services.CacheDatabase.ICacheList.TrimStartAsync" />
    public async Task TrimStartAsync(long length)
    {
        // Keeps only the last `length` items: with 10 items and length 3, LTRIM 7 10 keeps indexes
        // 7 to 9, since an end past the tail is clamped.
        var llen = await GetLengthAsync().ConfigureAwait(false);
        if (llen <= length) return;
        await _database.ListTrimAsync(_key, llen - length, llen).ConfigureAwait(false);
    }

    /// <inheritdoc cref="Cache.Services.CacheDatabase.ICacheList.TrimEndAsync" />
    public Task TrimEndAsync(long length)
    {
        // Keeps the first `length` items, for example indexes 0 to 4 for a length of 5.
        return _database.ListTrimAsync(_key, 0, length - 1);
    }
    
    /// <inheritdoc cref="Cache.Services.CacheDatabase.ICacheObject.ExistsAsync"/>
    public Task<bool> ExistsAsync()
    {
        return _database.KeyExistsAsync(_key);
    }
   
    /// <inheritdoc cref="Cache.Services.CacheDatabase.ICacheObject.GetExpireTimeAsync"/>
    public Task<DateTime?> GetExpireTimeAsync()
    {
        return _database.KeyExpireTimeAsync(_key);
    }

    /// <inheritdoc cref="Cache.Services.CacheDatabase.ICacheObject.SetExpireTimeAsync"/>
    public Task SetExpireTimeAsync(TimeSpan? ttl)
    {
        // A null span makes StackExchange.Redis remove the expiry instead of setting one.
        return _database.KeyExpireAsync(_key, ttl);
    }
    
    /// <inheritdoc cref="Cache.Services.CacheDatabase.ICacheObject.DeleteAsync()"/>
    public Task DeleteAsync(bool fireAndForget = true)
    {
        // With FireAndForget, the task completes without waiting for the server's reply, so a
        // failed delete is not reported to the caller.
        return _database.KeyDeleteAsync(_key, fireAndForget ? CommandFlags.FireAndForget : CommandFlags.None);
    }
}
