/*
 * Wraps a cached value. By default only non-disposable values slide out on invalidation, and a
 * disposable value is exposed through DisposeOnSlideout.
 */
namespace Weltetor.Wildcat.Shared.Cache.Services.ContextCache;

public class CacheObject<T> : ICacheObject<T>, IBaseCacheObject
{
    public CacheObject(T cacheObject) : this(cacheObject, cacheObject is not IDisposable)
    {
    }

    public CacheObject(T cacheObject, bool slideoutOnInvalidate)
    {
        Object = cacheObject;
        SlideoutOnInvalidate = slideoutOnInvalidate;
    }

    public T Object { get; }
    public bool SlideoutOnInvalidate { get; }
    public IDisposable? DisposeOnSlideout => Object as IDisposable;
}
