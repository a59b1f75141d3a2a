// Stand-in for the Hangfire.Pro.Redis package (Redis job storage): RedisStorageOptions, RedisStorage and
// UseRedisStorage. The storage work is done by the served Hangfire.Redis.StackExchange package.
namespace Hangfire.Pro.Redis
{
    public class RedisStorageOptions
    {
        /// <summary>
        /// Every Hangfire key starts with this prefix.
        /// </summary>
        public string Prefix { get; set; } = "{hangfire}:";
    }

    /// <summary>
    /// Redis job storage over a StackExchange.Redis connection string, keys under the options' prefix.
    /// </summary>
    public class RedisStorage : Hangfire.Redis.StackExchange.RedisStorage
    {
        public RedisStorage(string connectionString, RedisStorageOptions options)
            : base(connectionString, new Hangfire.Redis.StackExchange.RedisStorageOptions { Prefix = (options ?? new RedisStorageOptions()).Prefix })
        {
        }
    }
}

namespace Hangfire
{
    using Hangfire.Pro.Redis;

    public static class RedisStorageGlobalConfigurationExtensions
    {
        public static IGlobalConfiguration<RedisStorage> UseRedisStorage(this IGlobalConfiguration configuration, string connectionString, RedisStorageOptions options)
        {
            return configuration.UseStorage(new RedisStorage(connectionString, options));
        }
    }
}
