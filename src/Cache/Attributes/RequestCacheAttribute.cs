namespace Weltetor.Wildcat.Shared.Cache.Attributes;

/// <summary>
/// Specifies that a request class should have its responses cached.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
public class RequestCacheAttribute(long ttlSeconds = 60) : Attribute
{
    /// <summary>
    /// Time-to-live in seconds for cache entries.
    /// Defaults to 60 seconds.
    /// </summary>
    public TimeSpan Ttl { get; } = TimeSpan.FromSeconds(ttlSeconds);
}
