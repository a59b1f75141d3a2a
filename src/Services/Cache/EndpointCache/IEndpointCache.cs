namespace Weltetor.Wildcat.Shared.Services.Cache.EndpointCache;

/// <summary>
/// A named cache of endpoint results with sliding expiry; it must be disposed after use.
/// </summary>
public interface IEndpointCache : IDisposable, IAsyncDisposable
{
    /// <summary>
    /// Get surviving objects in this cache.
    /// </summary>
    /// <param name="full">Specify whether expired objects should be included in the result, or it should only
    /// return UnExpired objects.</param>
    public Task<long> GetCountAsync(bool full, CancellationToken cancellationToken);
    
    /// <summary>
    /// Check whether this object was being invalidated.
    /// </summary>
    public Task<bool> GetIsIsInvalidatedAsync(CancellationToken cancellationToken);

    /// <summary>
    /// Get an object from the cache if it exists or refresh it, then get
    /// </summary>
    public Task<TOut> GetAsync<TOut>(string key, Func<string, CancellationToken, Task<TOut>> cacheFunction, CancellationToken cancellationToken);

    /// <summary>
    /// refreshSlideOutTime decides whether this read also extends the entry's sliding expiry.
    /// </summary>
    public Task<TOut> GetAsync<TOut>(string key, bool refreshSlideOutTime, CancellationToken cancellationToken);
    
    /// <summary>
    /// Add An object to the cache.
    /// </summary>
    public Task AddOrUpdateAsync<TOut>(string key, TOut data, CancellationToken cancellationToken);

    /// <summary>
    /// Invalidate Full Cache
    /// </summary>
    public Task InvalidateAsync(CancellationToken cancellationToken);

    /// <summary>
    /// Invalidate one object in the cache.
    /// </summary>
    public Task InvalidateAsync(string key, CancellationToken cancellationToken);
    
    /// <summary>
    /// Check if the endpoint cache contains valid keys.
    /// </summary>
    Task<bool> Any(CancellationToken cancellationToken);
}
