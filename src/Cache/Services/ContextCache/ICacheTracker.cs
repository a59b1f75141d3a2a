/*
 * Registry of open context caches; RegisterCache returns an ICacheTracker, so calls can be
 * chained.
 */
namespace Weltetor.Wildcat.Shared.Cache.Services.ContextCache;

public interface ICacheTracker
{
    IContextCache[] GetOpenCaches();
    
    ICacheTracker RegisterCache(IContextCache cache);

    void UnregisterCache(IContextCache cache);
    
    void Invalidate();
}
