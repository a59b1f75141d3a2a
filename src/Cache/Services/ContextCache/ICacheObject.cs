/*
 * Pairs a cached value of type T with the slide-out settings inherited from IBaseCacheObject.
 */
namespace Weltetor.Wildcat.Shared.Cache.Services.ContextCache;

public interface ICacheObject<out T>: IBaseCacheObject
{
    T Object { get; }
}
