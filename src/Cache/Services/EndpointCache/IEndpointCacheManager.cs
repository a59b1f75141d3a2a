namespace Weltetor.Wildcat.Shared.Cache.Services.EndpointCache;

public interface IEndpointCacheManager
{
    /// <summary>
    /// Hands out endpoint caches by cache name, key and slide-out time, and invalidates them by
    /// name and key.
    /// </summary>
    IEndpointCache GetCache(string cache, string key, TimeSpan slideoutTime);
    Task InvalidateAsync(string cache, string key, CancellationToken cancellationToken);
}
