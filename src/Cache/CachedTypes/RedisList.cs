using System.Collections;
using Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;
using StackExchange.Redis;

namespace Weltetor.Wildcat.Shared.Cache.CachedTypes;

/// <summary>
/// Represents a Redis list as an in-memory list abstraction with write-through persistence.
/// </summary>
/// <remarks>This class implements the IList&lt;string&gt; interface, allowing Redis list operations to be performed using standard .NET list
/// semantics. All mutating operations (such as Add, Remove, Insert, and indexed set) are immediately persisted to Redis. Enumeration and indexed access reflect the current contents of the Redis list.</remarks>
public class RedisList : IList<string>, ICollection<string>, IEnumerable<string>, IEnumerable,
    ICacheObject
{
    /// <summary>
    /// Every member reads or writes Redis directly; no list contents are held in this instance.
    /// </summary>
    private readonly IDatabase _database;
    private readonly string _key;
    private readonly TimeSpan? _ttl;

    internal RedisList(IDatabase database, string key, TimeSpan? ttl)
    {
        _database = database;
        _key = key;
        _ttl = ttl;
    }

    /// <summary>
    /// Redis returns the length as a long, so a list beyond int.MaxValue items would not fit this
    /// cast.
    /// </summary>
    public int Count => (int)_database.ListLength(_key);
    public bool IsReadOnly => false;

    public bool Exists => _database.KeyType(_key) == RedisType.List;

    public DateTime? ExpireTime => _database.KeyExpireTime(_key);

    /// <summary>
    /// Goes through Count, so the same int cast applies here.
    /// </summary>
    public long Length => Count;

    public CacheKeyTypes KeyType => CacheKeyTypes.List;

    public async Task<bool> ExistsAsync() => await _database.KeyTypeAsync(_key).ConfigureAwait(false) == RedisType.List;

    public Task<DateTime?> GetExpireTimeAsync() => _database.KeyExpireTimeAsync(_key);

    public async Task<long?> GetLengthAsync()
    {
        var rv = await _database.ListLengthAsync(_key).ConfigureAwait(false);
        return rv;
    }

    public void Add(string item)
    {
        _database.ListRightPush(_key, item);
        // The expiry is restarted after every write, so a list that keeps changing stays alive and
        // only expires once it has been idle for the whole time-to-live.
        if (_ttl.HasValue) _database.KeyExpire(_key, _ttl);
    }

    public void Clear()
    {
        // Deleting the key also drops any expiry; the next Add creates a new list and sets the
        // time-to-live again.
        _database.KeyDelete(_key);
    }

    public bool Contains(string item)
    {
        return IndexOf(item) >= 0;
    }

    public void CopyTo(string[] array, int arrayIndex)
    {
        var count = Count;
        // Each element is a separate round trip, and the count is read once up front, so a list
        // that changes during the copy can leave gaps or pick up other items.
        for (var i = 0; i < count; i++) array[arrayIndex + i] = this[i];
    }

    public IEnumerator<string> GetEnumerator()
    {
        var count = Count;
        // The length is taken once; elements removed by another client meanwhile come back as
        // null, even though the type says string.
        for (var i = 0; i < count; i++) yield return this[i]!;
    }

    public int IndexOf(string item)
    {
        // This scans one index at a time on the client, so each step costs a round trip.
        var count = Count;
        for (var i = 0; i < count; i++)
            if (this[i] == item)
                return i;
        return -1;
    }

    public void Insert(int index, string item)
    {
        // The element at the index is swapped for a unique marker, so duplicates of its value
        // elsewhere in the list cannot be mistaken for it.
        var pivot = this[index];
        // An index past the end yields null, and the item is appended to the end.
        if (pivot == null)
            _database.ListRightPush(_key, item);
        else
        {
            var marker = Guid.NewGuid().ToString();
            _database.ListSetByIndex(_key, index, marker);
            _database.ListInsertBefore(_key, marker, item);
            _database.ListInsertBefore(_key, marker, pivot);
            _database.ListRemove(_key, marker, 1);
        }
        if (_ttl.HasValue) _database.KeyExpire(_key, _ttl);
    }

    public bool Remove(string item)
    {
        // Only the first matching element from the head is removed, which matches
        // ICollection.Remove. Unlike the other writes, the expiry is not restarted here.
        return _database.ListRemove(_key, item, 1) > 0;
    }

    public void RemoveAt(int index)
    {
        // The element at this index is swapped for a unique marker, which is then removed, so
        // duplicates elsewhere in the list are left in place.
        var marker = Guid.NewGuid().ToString();
        _database.ListSetByIndex(_key, index, marker);
        _database.ListRemove(_key, marker, 1);
        if (_ttl.HasValue) _database.KeyExpire(_key, _ttl);
    }

    public string? this[int index]
    {
        get
        {
            // Redis also accepts negative indexes counted from the tail, so -1 reads the last
            // element.
            var value = _database.ListGetByIndex(_key, index);
            // Out-of-range indexes give null here instead of throwing.
            return value.IsNull ? null : value.ToString();
        }
        set
        {
            // Redis answers an out-of-range index with an error, which reaches the caller as an
            // exception.
            _database.ListSetByIndex(_key, index, value);
            if (_ttl.HasValue) _database.KeyExpire(_key, _ttl);
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
