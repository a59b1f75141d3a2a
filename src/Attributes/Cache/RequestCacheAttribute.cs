/*
 * Marks a class, at most once, with a cache TTL in seconds, sixty by default.
 */
namespace Weltetor.Wildcat.Shared.Attributes.Cache;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
public class RequestCacheAttribute(long ttlSeconds = 60) : Attribute
{
    public TimeSpan Ttl { get; } = TimeSpan.FromSeconds(ttlSeconds);
}
