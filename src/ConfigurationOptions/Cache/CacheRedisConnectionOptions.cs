namespace Weltetor.Wildcat.Shared.ConfigurationOptions.Cache;

/// <summary>
/// Redis settings for the cache store.
/// </summary>
public class CacheRedisConnectionOptions : RedisConnectionOptions
{
    #nullable disable
}
