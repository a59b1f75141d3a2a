/*
 * Exposes one Redis hash as a string-to-string dictionary, with each member issuing its own
 * database command against the hash key and keeping no local copy. Writes through the indexer, Add
 * and a successful Remove refresh the key's expiry when a time-to-live was given, while reads
 * leave it unchanged. Enumeration and CopyTo first take a snapshot of the field names and then
 * fetch each value separately.
 */
using StackExchange.Redis;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Weltetor.Wildcat.Shared.Cache.CachedTypes;

public class RedisDictionary : IDictionary<string, string>,
    Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase.ICacheObject
{
    private readonly IDatabase _database;
    private readonly string _key;
    private readonly TimeSpan? _ttl;

    public RedisDictionary(IDatabase database, string key, TimeSpan? ttl)
    {
        _database = database;
        _key = key;
        _ttl = ttl;
    }

    public ICollection<string> Keys => _database.HashKeys(_key).Select(i => i.ToString()).ToList();

    public ICollection<string> Values => _database.HashValues(_key).Select(i => i.ToString()).ToList();
    public int Count => (int)_database.HashLength(_key);

    public bool IsReadOnly => false;

    #region ICacheObject

    /// <summary>
    /// True only when the key holds a hash; a missing key, or a key of another Redis type, counts
    /// as not existing.
    /// </summary>
    public bool Exists => _database.KeyType(_key) == RedisType.Hash;

    public DateTime? ExpireTime => _database.KeyExpireTime(_key);

    public long Length => Count;

    public Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase.CacheKeyTypes KeyType
        => Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase.CacheKeyTypes.Hash;

    #endregion

    public string this[string key]
    {
        get
        {
            var result = _database.HashGet(_key, key);
            return result.IsNull ? null : result.ToString();
        }
        set
        {
            // Null means removal
            if (value is null)
            {
                // A null value deletes the field and returns before the expiry refresh below.
                _database.HashDelete(_key, key);
                return;
            }

            _database.HashSet(_key, key, value);

            // The expiry applies to the whole hash key, so each write pushes back the lifetime of
            // every field, not only the one being set.
            if (_ttl.HasValue)
                _database.KeyExpire(_key, _ttl);
        }
    }

    public void Add(string key, string value) => this[key] = value;
    public void Add(KeyValuePair<string, string> item) => this[item.Key] = item.Value;

    public void Clear()
    {
        // Deletes the entire Redis key, which also drops any expiry set on it.
        _database.KeyDelete(_key);
    }

    public bool Contains(KeyValuePair<string, string> item)
    {
        var hashResult = _database.HashGet(_key, item.Key);
        if (hashResult.IsNull)
            return false;

        return item.Value == hashResult.ToString();
    }
    public bool ContainsKey(string key) => !_database.HashGet(_key, key).IsNull;

    public void CopyTo(KeyValuePair<string, string>[] array, int arrayIndex)
    {
        var keys = Keys;
        for (var i = 0; i < keys.Count; i++)
        {
            var key = keys.ElementAt(i);

            // A field removed after the key snapshot reads back here as null.
            array[arrayIndex + i] = new KeyValuePair<string, string>(key, this[key]);
        }
    }

    public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
    {
        // Keys is materialised into a list first, so changes to the hash during the loop do not
        // disturb the iteration.
        var keys = Keys;
        foreach (var key in keys)
        {
            yield return new KeyValuePair<string, string>(key, this[key]);
        }
    }

    public bool Remove(string key)
    {
        var result = _database.HashDelete(_key, key);

        if (result && _ttl.HasValue)
            _database.KeyExpire(_key, _ttl);

        return result;
    }

    /// <summary>
    /// Only the key is used, so the field is removed whatever value it holds.
    /// </summary>
    public bool Remove(KeyValuePair<string, string> item) => Remove(item.Key);

    public bool TryGetValue(string key, out string value)
    {
        var val = _database.HashGet(_key, key);
        if (val.IsNull)
        {
            value = null;
            return false;
        }

        value = val.ToString();
        return true;
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
