/*
 * An entity with its own cache key plus further attached cache keys.
 */
namespace Weltetor.Wildcat.Shared.Cache.Services.Models;

public interface ICacheableEntity
{
    string EntityCacheKey { get; }
    
    IEnumerable<string> GetAttachedCacheKeys();
}
