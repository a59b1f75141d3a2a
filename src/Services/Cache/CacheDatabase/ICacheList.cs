/*
 * Describes a cached list of DTOs bound to one key that can be used as a queue, as a stack or as
 * an indexed array, and enumerated asynchronously. Items need only IDto.
 */
using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.Services.Cache.CacheDatabase;

public interface ICacheList<T> : IAsyncEnumerable<T>
    where T : IDto
{
    /// <summary>
    /// Enqueue, Push and the batch AddAsync all return a long.
    /// </summary>
    Task<long> EnqueueAsync(T item, CancellationToken cancellationToken = default);
    Task<T> DequeueAsync(CancellationToken cancellationToken = default);
    
    Task<long> PushAsync(T item, CancellationToken cancellationToken = default);
    Task<T> PopAsync(CancellationToken cancellationToken = default);
    Task<long> AddAsync(IEnumerable<T> item, CancellationToken cancellationToken = default );

    /// <summary>
    /// Single-item index access takes an int, while length, trims and spans work in long.
    /// </summary>
    Task<bool> SetAsync(T dto, int index, CancellationToken cancellationToken = default);

    Task<T> GetAsync(int index, CancellationToken cancellationToken = default);
    
    Task<T> DeleteAsync(int index, CancellationToken cancellationToken = default);

    Task ClearAsync(CancellationToken cancellationToken = default);
    
    Task<long> GetLengthAsync(CancellationToken cancellationToken = default);
    
    Task<IReadOnlyList<T>> GetAllAsync(CancellationToken cancellationToken = default);
    
    Task TrimEndAsync(long length, CancellationToken cancellationToken = default);
    
    Task TrimStartAsync(long length, CancellationToken cancellationToken = default);

    /// <summary>
    /// start and end are both long positions that mark the range returned.
    /// </summary>
    Task<IReadOnlyList<T>> GetSpanAsync(long start, long end, CancellationToken cancellationToken = default);
}
