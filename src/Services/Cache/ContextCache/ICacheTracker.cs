/*
 * Keeps a registry of open context caches that can be listed, added to, removed from or
 * invalidated together.
 */
namespace Weltetor.Wildcat.Shared.Services.Cache.ContextCache;

public interface ICacheTracker
{
    IContextCache[] GetOpenCaches();

    ICacheTracker RegisterCache(IContextCache cache);

    void UnregisterCache(IContextCache cache);

    void Invalidate();
}
