/*
 * Stores DTOs as JSON strings in one Redis list under a single key. Enqueue and Add append on the
 * right, while Pop and Dequeue take from the left, so Enqueue with Dequeue behaves
 * first-in-first-out and Push with Pop behaves last-in-first-out. When a timeout was given, each
 * write refreshes the key's expiry afterwards. Enumeration reads the list in pages of 500 instead
 * of loading it all at once.
 */
using System.Runtime.CompilerServices;
using Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;
using Weltetor.Wildcat.Shared.Dtos;
using Newtonsoft.Json;
using StackExchange.Redis;

namespace Weltetor.Wildcat.Shared.Databases.Redis.Models;

/// <summary>
///   Provides a list of values in a Redis cache database.
/// </summary>
public class RedisDtoList<T> : RedisCollection, ICacheList<T>, IAsyncEnumerable<T> where T : IDto
{
    private readonly IDatabase _database;
    private readonly string _key;
    /// <summary>
    /// Null means these methods never set an expiry on the key.
    /// </summary>
    private TimeSpan? _ttl;

    internal RedisDtoList(IDatabase database, string key, TimeSpan? timeout)
    {
        _database = database;
        _key = key;
        _ttl = timeout;
    }

    #region Methods

    /// <inheritdoc />
    public async Task<long> AddAsync(IEnumerable<T> items, CancellationToken cancellationToken = default)
    {
        if (items == null) throw new ArgumentNullException(nameof(items));
        // The input is materialised once so that the count and the serialised values come from the
        // same pass. An empty input returns 0 without calling Redis.
        var itemList = items as IReadOnlyList<T> ?? items.ToList();
        var itemCount = itemList.Count;
        if (itemCount <= 0) return 0;

        var index = 0;
        var values = new RedisValue[itemCount];
        foreach (var item in itemList)
        {
            cancellationToken.ThrowIfCancellationRequested();
            values[index++] = JsonConvert.SerializeObject(item);
        }

        // All values go out in one right push, and the returned number is the list length after
        // the push, not the number of items added.
        var length = await _database.ListRightPushAsync(_key, values).ConfigureAwait(false);
        if (_ttl.HasValue) await _database.KeyExpireAsync(_key, _ttl).ConfigureAwait(false);

        return length;
    }

    /// <inheritdoc />
    public async Task ClearAsync(CancellationToken cancellationToken = default) =>
        await _database.KeyDeleteAsync(_key).ConfigureAwait(false);

    /// <inheritdoc />
    public async Task<T> DeleteAsync(int index, CancellationToken cancellationToken = default)
    {
        // Delegates removal to RedisList with null as its third argument. An empty result becomes
        // default(T).
        var value = await new RedisList(_database, _key, null).DeleteAsync(index).ConfigureAwait(false);

        return !string.IsNullOrEmpty(value) ? JsonConvert.DeserializeObject<T>(value) : default;
    }

    /// <inheritdoc />
    public Task<T> DequeueAsync(CancellationToken cancellationToken = default) => PopAsync(cancellationToken);

    /// <inheritdoc />
    public async Task<long> EnqueueAsync(T item, CancellationToken cancellationToken = default)
    {
        try
        {
            return await _database.ListRightPushAsync(_key, JsonConvert.SerializeObject(item)).ConfigureAwait(false);
        }
        finally
        {
            // Placed in finally, so the expiry is refreshed even when the push throws.
            if (_ttl.HasValue) await _database.KeyExpireAsync(_key, _ttl).ConfigureAwait(false);
        }
    }

    /// <inheritdoc />
    public async Task<IReadOnlyList<T>> GetAllAsync(CancellationToken cancellationToken = default) =>
        await GetSpanAsync(0, -1, cancellationToken).ConfigureAwait(false);

    /// <inheritdoc />
    public async Task<IReadOnlyList<T>> GetSpanAsync(long start, long end,
        CancellationToken cancellationToken = default)
    {
        var result = new List<T>();
        // Both bounds are inclusive, so start 0 and end 9 return up to ten items.
        var values = await _database.ListRangeAsync(_key, start, end).ConfigureAwait(false);
        result.AddRange(values.Select(value => JsonConvert.DeserializeObject<T>(value)));

        return result;
    }

    /// <inheritdoc />
    public async Task<T> GetAsync(int index, CancellationToken cancellationToken = default)
    {
        // An index outside the list gives an empty value, which is returned as default(T).
        var value = await _database.ListGetByIndexAsync(_key, index).ConfigureAwait(false);

        return !string.IsNullOrEmpty(value) ? JsonConvert.DeserializeObject<T>(value) : default;
    }

    /// <inheritdoc />
    public async IAsyncEnumerator<T> GetAsyncEnumerator(CancellationToken cancellationToken = default)
    {
        var pageSize = 500L;
        var start = 0L;
        while (true)
        {
            cancellationToken.ThrowIfCancellationRequested();

            T item = default;
            var end = start + pageSize - 1;
            // Trace with 1200 items: pages 0–499 and 500–999 return full pages, and 1000–1499
            // returns 200. Because 200 is less than 500, the loop stops there. With exactly 1000
            // items, one more request returns nothing and ends the loop.
            var records = await _database.ListRangeAsync(_key, start, end).ConfigureAwait(false);

            if (records is null || records.Length == 0) yield break;

            foreach (var record in records)
            {
                cancellationToken.ThrowIfCancellationRequested();
                item = JsonConvert.DeserializeObject<T>(record);
                yield return item;
            }

            if (records.Length < pageSize) yield break;

            start += pageSize;
            records = null;
        }
    }

    /// <inheritdoc />
    public async Task<long> GetLengthAsync(CancellationToken cancellationToken = default) =>
        await _database.ListLengthAsync(_key).ConfigureAwait(false);

    /// <inheritdoc />
    public async Task<T> PopAsync(CancellationToken cancellationToken = default)
    {
        // An empty or missing popped value returns default(T) rather than throwing.
        var value = (await _database.ListLeftPopAsync(_key).ConfigureAwait(false)).ToString();

        return !string.IsNullOrEmpty(value) ? JsonConvert.DeserializeObject<T>(value) : default;
    }

    /// <inheritdoc />
    public async Task<long> PushAsync(T item, CancellationToken cancellationToken = default)
    {
        try
        {
            return await _database.ListLeftPushAsync(_key, JsonConvert.SerializeObject(item)).ConfigureAwait(false);
        }
        finally
        {
            if (_ttl.HasValue) await _database.KeyExpireAsync(_key, _ttl).ConfigureAwait(false);
        }
    }

    /// <inheritdoc />
    public async Task<bool> SetAsync(T dto, int index, CancellationToken cancellationToken = default)
    {
        try
        {
            // Any failure returns false, including an index out of range or a cancellation raised
            // by the check, and the outer finally still refreshes the expiry on that path.
            try
            {
                cancellationToken.ThrowIfCancellationRequested();
                await _database.ListSetByIndexAsync(_key, index, JsonConvert.SerializeObject(dto)).ConfigureAwait(false);
            }
            catch
            {
                return false;
            }
        }
        finally
        {
            if (_ttl.HasValue) await _database.KeyExpireAsync(_key, _ttl).ConfigureAwait(false);
        }

        return true;
    }

    /// <inheritdoc />
    public async Task TrimStartAsync(long length,
        CancellationToken cancellationToken = default)
    {
        // Keeps only the last `length` items, and a list already that short is left unchanged.
        // Example: with 10 items and length 3, the trim runs from 7 to 10. Redis clamps the end to
        // the last index, so indexes 7, 8 and 9 remain.
        var listLength = await GetLengthAsync(cancellationToken).ConfigureAwait(false);
        if (listLength <= length)
            return;

        await _database
            .ListTrimAsync(_key, listLength - length, listLength)
            .ConfigureAwait(false);
    }

    /// <inheritdoc />
    public Task TrimEndAsync(long length, CancellationToken cancellationToken = default) =>
        _database.ListTrimAsync(_key, 0, length - 1);

    #endregion
}
