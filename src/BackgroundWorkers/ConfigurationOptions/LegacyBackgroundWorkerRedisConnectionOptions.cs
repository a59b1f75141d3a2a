/*
 * Another distinct Redis settings subtype, so it can be bound and configured apart from the other.
 */
using Weltetor.Wildcat.Shared.Databases.Redis;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers.ConfigurationOptions;

public class LegacyBackgroundWorkerRedisConnectionOptions : RedisConnectionOptions
{
}
