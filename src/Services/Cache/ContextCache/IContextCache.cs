using System.Runtime.CompilerServices;

namespace Weltetor.Wildcat.Shared.Services.Cache.ContextCache;

public interface IContextCache : IDisposable
{
    Guid Id { get; }

    /// <summary>
    /// Specify whether this ContextCache instance should be removed from the tracker if the Tracker gets Invalidated.
    /// </summary>
    bool Invalidatable { get; }
    
    /// <summary>
    /// Returns the cached value for key and tag, and calls the selector only when nothing is stored
    /// yet.
    /// </summary>
    Task<T> Cache<T>(Guid key, string tag, Func<Guid, Task<ICacheObject<T>>> selector, 
        [CallerFilePath] string filePath = "",
        [CallerMemberName] string methodName = "");

    ICacheObject<T> GetCachedObject<T>(Guid key, string tag);

    void RemoveCachedObject<T>(Guid key, string tag);

    void AddCachedObject<T>(Guid key, string tag, ICacheObject<T> value);
    /// <summary>
    /// Builds a cache key string from the given values.
    /// </summary>
    string GenerateCacheKey(object[] values);

    void Invalidate();
}
