/*
 * Redis connection settings for the legacy cache; it adds no fields to the base.
 */
namespace Weltetor.Wildcat.Shared.ConfigurationOptions.Cache;

public class LegacyCacheRedisConnectionOptions : RedisConnectionOptions
{
    #nullable disable
}
