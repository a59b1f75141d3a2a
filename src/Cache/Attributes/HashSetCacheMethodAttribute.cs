/*
 * Marks a method whose result is cached in a hash set under a key. It records the DTO key, the
 * cached and output types, and a time-to-live given in minutes.
 */
namespace Weltetor.Wildcat.Shared.Cache.Attributes;

[AttributeUsage(AttributeTargets.Method)]
public class HashSetCacheMethodAttribute : Attribute
{
    [Obsolete("Will be removed with CacheInterceptor")]
    public HashSetCacheMethodAttribute(string hashsetKey, string dtoKey, int ttlMins, Type cachedType,
        Type outputType)
    {
        HashsetKey = hashsetKey;
        DtoKey = dtoKey;
        CachedType = cachedType;
        OutputType = outputType;
        Ttl = TimeSpan.FromMinutes(ttlMins);
    }

    public string HashsetKey { get; }

    public string DtoKey { get; }

    public Type CachedType { get; }

    public Type OutputType { get; }

    /// <summary>
    /// Stored as a TimeSpan, and it can still be changed after construction.
    /// </summary>
    public TimeSpan Ttl { get; set; }
    
}
