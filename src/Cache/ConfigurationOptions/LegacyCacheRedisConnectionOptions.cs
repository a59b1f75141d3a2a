using Weltetor.Wildcat.Shared.Databases.Redis;

namespace Weltetor.Wildcat.Shared.Cache.ConfigurationOptions;

/// <summary>
/// Separate type so the legacy cache connection can be configured and injected apart from other
/// Redis connections.
/// </summary>
public class LegacyCacheRedisConnectionOptions : RedisConnectionOptions;
