/*
 * Wraps one cache key and forwards delete, expiry and type queries to the cache database. It
 * passes the short name with the global flag so the database resolves the full key itself.
 */
using Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;

namespace Weltetor.Wildcat.Shared.Databases.Redis.Models;

public class KeyMetaData : IKeyMetadata
{
    private readonly ICacheDatabase _cacheDatabase;
    private readonly bool _isGlobalKey;

    internal KeyMetaData(ICacheDatabase cacheDatabase, string name, bool isGlobalKey)
    {
        _cacheDatabase = cacheDatabase;
        _isGlobalKey = isGlobalKey;
        Name = name;
        // Global keys are used as they stand, and other keys get the database's RootKey prepended.
        // For example, root "app:" and name "user" give "app:user".
        FullName = isGlobalKey ? name : cacheDatabase.RootKey + name;
    }
    public string Name { get; }

    public string FullName { get; }

    public Task DeleteAsync()
    {
        return _cacheDatabase.DeleteByKey(Name, _isGlobalKey, true);
    }

    public async Task<DateTime?> GetExpiryTimeAsync()
    {
        TimeSpan? expireTime = await _cacheDatabase.GetExpireTimeAsync(Name, _isGlobalKey).ConfigureAwait(false);
        // The returned span is added to the current UTC time to give an absolute moment, and null
        // passes through as null.
        return expireTime is null ? null : DateTime.UtcNow.Add((TimeSpan) expireTime);
    }

    public Task<CacheKeyTypes> GetTypeAsync()
    {
        return _cacheDatabase.GetCacheKeyTypeAsync(Name, _isGlobalKey);
    }

    public Task SetExpireTimeAsync(TimeSpan? timeSpan)
    {
        return _cacheDatabase.SetExpireAsync(Name, timeSpan, _isGlobalKey);
    }
}
