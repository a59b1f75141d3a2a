namespace Weltetor.Wildcat.Shared.Services.Cache.EndpointCache;

/// <summary>
/// Creates and manages the EndpointCache implementations.
/// </summary>
public interface IEndpointCacheManager
{
    /// <summary>
    /// Gets A cache by the name provided.
    /// </summary>
    /// <returns>The object must be disposed of after use.</returns>
    Task<IEndpointCache> GetCacheAsync(string cache, string key, TimeSpan slideoutTime, CancellationToken cancellationToken);
    /// <summary>
    /// Invalidate The entire cache.
    /// </summary>
    Task InvalidateAsync(string cache, string key, CancellationToken cancellationToken);
}
