/*
 * Handle to one key in the cache database: its name and CacheKeyTypes kind, an existence check,
 * reading and setting expiry, and deletion. SetExpireTimeAsync takes a nullable ttl, and
 * DeleteAsync defaults fireAndForget to true.
 */
using Weltetor.Wildcat.Shared.Cache.Services.ContextCache;

namespace Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;

public interface ICacheObject
{
    string Key { get; }
    
    CacheKeyTypes KeyType { get; }
    
    Task<bool> ExistsAsync();

    Task<DateTime?> GetExpireTimeAsync();
    
    Task SetExpireTimeAsync(TimeSpan? ttl);
    
    Task DeleteAsync(bool fireAndForget = true);
}
