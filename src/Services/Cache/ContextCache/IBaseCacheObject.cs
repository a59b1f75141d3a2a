namespace Weltetor.Wildcat.Shared.Services.Cache.ContextCache;

public interface IBaseCacheObject
{
    /// <summary>
    /// Specify whether this instance should be removed from the context cache if the whole context cache is Invalidated.
    /// </summary>
    bool SlideoutOnInvalidate { get; }
    
    /// <summary>
    /// Disposed when the object is removed from the context cache.
    /// </summary>
    IDisposable DisposeOnSlideout { get; }
}
