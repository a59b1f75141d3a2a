namespace Weltetor.Wildcat.Shared.Services.Cache.Models;

/// <summary>
/// A request that carries the cache key it maps to.
/// </summary>
public interface ICacheableKeyRequest
{
    /// <summary>
    /// Specify the cache key associated with this request.
    /// </summary>
    public string CacheKey { get; }
}
