namespace Weltetor.Wildcat.Shared.Cache.Services.ContextCache;

/// <summary>
/// Common lifetime options for objects held in a context cache.
/// </summary>
public interface IBaseCacheObject
{
    /// <summary>
    /// Runs disposal upon invalidation or when the cached object is invalidated
    /// </summary>
    bool SlideoutOnInvalidate { get; }
    
    /// <summary>
    /// The disposable released when the cached object slides out.
    /// </summary>
    IDisposable DisposeOnSlideout { get; }
}
