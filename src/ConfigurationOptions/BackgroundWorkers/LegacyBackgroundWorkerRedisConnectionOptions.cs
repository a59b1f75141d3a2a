/*
 * Redis connection settings for the legacy background worker store; identical to the base.
 */
namespace Weltetor.Wildcat.Shared.ConfigurationOptions.BackgroundWorkers;

public class LegacyBackgroundWorkerRedisConnectionOptions : RedisConnectionOptions
{
    #nullable disable
}
