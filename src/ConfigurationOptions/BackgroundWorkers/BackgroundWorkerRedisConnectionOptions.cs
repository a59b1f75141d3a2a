/*
 * Redis connection settings for background workers; it adds nothing to the base.
 */
namespace Weltetor.Wildcat.Shared.ConfigurationOptions.BackgroundWorkers;

public class BackgroundWorkerRedisConnectionOptions : RedisConnectionOptions
{
    #nullable disable
}
