/*
 * Keeps objects for one context in memory, keyed by a Guid and a tag. Cache returns a stored
 * object, or runs the selector and stores its result. Invalidate removes only entries marked to
 * slide out, while Dispose removes all of them; both dispose each removed entry's
 * DisposeOnSlideout.
 */
using System.Collections.Concurrent;

namespace Weltetor.Wildcat.Shared.Cache.Services.ContextCache;

/// <summary>
/// In-memory context cache keyed by key and tag. Invalidating slides out the objects that allow it;
/// disposing ends the scope and releases every stored disposable.
/// </summary>
public class ContextCache : IContextCache
{
    private readonly ConcurrentDictionary<(Guid Key, string Tag), IBaseCacheObject> _objects = new();

    public Guid Id { get; } = Guid.NewGuid();

    public bool Invalidatable => true;

    public async Task<T> Cache<T>(Guid key, string tag, Func<Guid, Task<ICacheObject<T>>> selector, string filePath = "", string methodName = "")
    {
        var cached = GetCachedObject<T>(key, tag);
        if (cached != null)
            return cached.Object;

        var value = await selector(key);
        AddCachedObject(key, tag, value, filePath, methodName);
        return value.Object;
    }

    public ICacheObject<T> GetCachedObject<T>(Guid key, string tag)
    {
        // A stored object of another T reads as a miss, so Cache then runs the selector and
        // replaces the entry.
        return _objects.TryGetValue((key, tag), out var value) ? value as ICacheObject<T> : null;
    }

    public void RemoveCachedObject<T>(Guid key, string tag)
    {
        if (_objects.TryRemove((key, tag), out var value))
            value.DisposeOnSlideout?.Dispose();
    }

    public void AddCachedObject<T>(Guid key, string tag, ICacheObject<T> value, string filePath = "", string methodName = "")
    {
        _objects[(key, tag)] = value;
    }

    public string GenerateCacheKey(object[] values)
    {
        // Example: ["order", 5] gives "order:5".
        return string.Join(":", values);
    }

    public void Invalidate()
    {
        foreach (var entry in _objects)
        {
            // ConcurrentDictionary allows removal during enumeration, and TryRemove succeeding
            // means this loop is the one that took the entry, so a value removed elsewhere
            // meanwhile is not disposed here.
            if (entry.Value.SlideoutOnInvalidate && _objects.TryRemove(entry.Key, out var value))
                value.DisposeOnSlideout?.Dispose();
        }
    }

    public void Dispose()
    {
        foreach (var entry in _objects)
        {
            if (_objects.TryRemove(entry.Key, out var value))
                value.DisposeOnSlideout?.Dispose();
        }
    }
}
