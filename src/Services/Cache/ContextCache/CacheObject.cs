/*
 * Wraps a cached value together with a flag for slide-out on invalidation, and exposes the value
 * as IDisposable when it implements that interface.
 */
namespace Weltetor.Wildcat.Shared.Services.Cache.ContextCache;

public class CacheObject<T> : ICacheObject<T>
{
    /// <summary>
    /// The flag is true only for values that are not IDisposable: for example a string gives true,
    /// a Stream gives false.
    /// </summary>
    public CacheObject(T cacheObject)
        : this(cacheObject, cacheObject is not IDisposable) { }

    public CacheObject(T cacheObject, bool slideoutOnInvalidate)
    {
        Object = cacheObject;
        SlideoutOnInvalidate = slideoutOnInvalidate;
    }

    public T Object { get; }

    public bool SlideoutOnInvalidate { get; }

    public IDisposable? DisposeOnSlideout => Object as IDisposable;
}
