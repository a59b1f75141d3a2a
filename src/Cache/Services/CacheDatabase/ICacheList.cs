/*
 * Wraps one cached list of strings. It has queue-style (Enqueue/Dequeue) and stack-style
 * (Push/Pop) pairs, plus index access, trimming and range reads.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;

public interface ICacheList : IAsyncEnumerable<string>, ICacheObject
{
    Task<long> EnqueueAsync(string item);
    Task<string> DequeueAsync();

    Task<long> PushAsync(string value);
    Task<string> PopAsync();

    Task<long> AddAsync(IEnumerable<string> item);
    /// <summary>
    /// The index methods take int, while length, the trims and GetSpanAsync use long. Positions
    /// beyond int.MaxValue are reachable only through the long-based methods.
    /// </summary>
    Task<bool> SetAsync(string dto, int index);
    Task<string> GetAsync(int index);
    Task<string> DeleteAsync(int index);
    Task ClearAsync();
    Task<long> GetLengthAsync();
    Task<IReadOnlyList<string>> GetAllAsync(CancellationToken cancellationToken);
    Task TrimEndAsync(long length);
    Task TrimStartAsync(long length);
    Task<IReadOnlyList<string>> GetSpanAsync(long start, long end);
}
