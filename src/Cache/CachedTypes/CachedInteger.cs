/*
 * Keeps a counter in a cache key, reading and writing it through the hash-set service on every
 * access and blocking on each async call, so every instance bound to the key sees the same number.
 * The constructor seeds zero only when the key is missing, and ++ and -- change the stored value
 * in the cache and return the same wrapper.
 */
using Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;
using System.Linq;

namespace Weltetor.Wildcat.Shared.Cache.CachedTypes;

public class CachedInteger
{
    private readonly string _key;
    private readonly ICacheHashSet _cacheSet;

    public CachedInteger(ICacheHashSet cacheSet, string key)
    {
        _cacheSet = cacheSet;
        _key = key;

        // Checking first stops a newly created wrapper from resetting a count that already exists
        // under the key.
        if (!cacheSet.IsExistAsync(key).GetAwaiter().GetResult())
            Value = 0;
    }

    // Fetch each time from cache for sync accrossed servers
    public long Value
    {
        get { return int.Parse(_cacheSet.GetAsync(_key).GetAwaiter().GetResult()); }
        set { _cacheSet.SetAsync(_key, value).GetAwaiter().GetResult(); }
    }

    public static implicit operator int(CachedInteger cachedInteger) => (int)cachedInteger.Value;
    public static implicit operator long(CachedInteger cachedInteger) => cachedInteger.Value;

    public static CachedInteger operator ++(CachedInteger cachedInteger) => cachedInteger.Increment();
    public static CachedInteger operator --(CachedInteger cachedInteger) => cachedInteger.Decrement();

    public CachedInteger Increment()
    {
        _cacheSet.IncrementAsync(_key, 1L).GetAwaiter().GetResult();

        return this;
    }

    public CachedInteger Decrement()
    {
        _cacheSet.DecrementAsync(_key, 1L).GetAwaiter().GetResult();

        return this;
    }
}
