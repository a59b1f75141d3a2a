/*
 * Separate Redis settings type, so background workers resolve their own IOptions instance.
 */
using Weltetor.Wildcat.Shared.Databases.Redis;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers.ConfigurationOptions;

public class BackgroundWorkerRedisConnectionOptions : RedisConnectionOptions
{
}
