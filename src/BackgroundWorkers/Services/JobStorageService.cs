/*
 * Builds Hangfire Redis storage options whose key prefix is the connection's root key followed by
 * "hangfire:".
 */
using Weltetor.Wildcat.Shared.Databases.Redis;
using Hangfire.Pro.Redis;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Services;

public static class JobStorageService
{
    public static RedisStorageOptions JobStorageOptions(IRedisConnection redisConnection) => new()
    {
        Prefix = $"{redisConnection.RootKey}hangfire:",
    };
}
