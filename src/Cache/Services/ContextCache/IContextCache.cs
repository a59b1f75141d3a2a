/*
 * Disposable per-context cache identified by Id, whose entries are addressed by a Guid key plus a
 * string tag. Cache receives a selector that gets the key and produces an ICacheObject; filePath
 * and methodName default to empty strings here and in AddCachedObject.
 */
namespace Weltetor.Wildcat.Shared.Cache.Services.ContextCache;

public interface IContextCache:IDisposable
{
    Guid Id { get; }
    
    /// <summary>
    /// Are this local cache able to be invalidated
    /// </summary>
    bool Invalidatable { get;  }
    
    Task<T> Cache<T>(Guid key, string tag, 
        Func<Guid, Task<ICacheObject<T>>> selector, string filePath = "", string methodName = "");

    ICacheObject<T> GetCachedObject<T>(Guid key, string tag);

    void RemoveCachedObject<T>(Guid key, string tag);

    void AddCachedObject<T>(Guid key, string tag, ICacheObject<T> value, string filePath = "", string methodName = "");

    string GenerateCacheKey(object[] values);
    
    void Invalidate();
}
