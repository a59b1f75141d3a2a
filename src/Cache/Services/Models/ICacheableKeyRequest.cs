/*
 * A request that carries exactly one cache key as a string.
 */
namespace Weltetor.Wildcat.Shared.Cache.Services.Models;

public interface ICacheableKeyRequest
{
    string CacheKey { get; }
}
