/*
 * Wraps one context-cached value together with the slideout settings from IBaseCacheObject.
 */
namespace Weltetor.Wildcat.Shared.Services.Cache.ContextCache;

public interface ICacheObject<T> : IBaseCacheObject
{
    T Object { get; }
}
