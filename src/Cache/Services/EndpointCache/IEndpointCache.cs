/*
 * Cache of values under string keys, disposable both synchronously and asynchronously. Entries can
 * be invalidated one key at a time or all together.
 */
namespace Weltetor.Wildcat.Shared.Cache.Services.EndpointCache;

public interface IEndpointCache : IDisposable, IAsyncDisposable
{
    Task<long> GetCountAsync(bool full, CancellationToken cancellationToken);

    Task<bool> GetIsIsInvalidatedAsync(CancellationToken cancellationToken);
    
    /// <summary>
    /// The cacheFunction receives the key and the cancellation token and yields the value; the
    /// result type is nullable, so callers must allow a default.
    /// </summary>
    Task<TOut?> GetAsync<TOut>(string key, Func<string, CancellationToken, Task<TOut>> cacheFunction, CancellationToken cancellationToken);
    
    /// <summary>
    /// Read-only lookup with no producer function; refreshSlideOutTime decides whether the read
    /// extends the slide-out time.
    /// </summary>
    Task<TOut?> GetAsync<TOut>(string key, bool refreshSlideOutTime, CancellationToken cancellationToken);
    
    Task AddOrUpdateAsync<TOut>(string key, TOut data, CancellationToken cancellationToken);

    Task InvalidateAsync(CancellationToken cancellationToken);
    
    Task InvalidateAsync(string key, CancellationToken cancellationToken);

    Task<bool> Any(CancellationToken cancellationToken);
}
