/*
 * Obsolete-marked method cache descriptor with a hashset key, a DTO key, the cached and output
 * types, and a lifetime given in minutes.
 */
namespace Weltetor.Wildcat.Shared.Attributes.Cache;

[AttributeUsage(AttributeTargets.Method)]
public class HashSetCacheMethodAttribute : Attribute
{
    [Obsolete("Will be removed with CacheInterceptor")]
    public HashSetCacheMethodAttribute(
        string hashsetKey,
        string dtoKey,
        int ttlMins,
        Type cachedType,
        Type outputType)
    {
        HashsetKey = hashsetKey;
        DtoKey = dtoKey;
        CachedType = cachedType;
        OutputType = outputType;
        // Whole minutes become a TimeSpan, so 15 gives 00:15:00. Ttl stays settable afterwards.
        Ttl = TimeSpan.FromMinutes(ttlMins);
    }

    public string HashsetKey { get; }
    public string DtoKey { get; }
    public Type CachedType { get; }
    public Type OutputType { get; }
    public TimeSpan Ttl { get; set; }
}
