/*
 * Read-only state of a cache entry: whether it exists, its optional expiry, its length and its key
 * kind.
 */
namespace Weltetor.Wildcat.Shared.Services.Cache.CacheDatabase;

public interface ICacheObject
{
    bool Exists { get; }
    DateTime? ExpireTime { get; }
    long Length { get; }
    CacheKeyTypes KeyType { get; }
}
