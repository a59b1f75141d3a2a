/*
 * An entity that carries its own cache key plus the keys of its attached cache entries.
 */
namespace Weltetor.Wildcat.Shared.Services.Cache.Models;

public interface ICacheableEntity
{
    string EntityCacheKey { get; }
    IEnumerable<string> GetAttachedCacheKeys();
}
