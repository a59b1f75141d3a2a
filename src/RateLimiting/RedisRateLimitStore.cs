using StackExchange.Redis;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.RateLimiting
{
    /// <summary>Provides atomic shared admission through one Redis round trip per request.</summary>
    // Redis server time is authoritative across instances; the Lua script is atomic.
    public sealed class RedisRateLimitStore(IDatabase database, string rootKey) : IRateLimitStore
    {
        /// <summary>
        /// Rate arrives per second and is converted to per millisecond; the key expires once a full
        /// refill would be reached, since a missing key restarts full. Clamping now to updated
        /// protects against clock steps.
        /// </summary>
        public const string AcquireScript = """
local time = redis.call('TIME')
local now = tonumber(time[1]) * 1000 + math.floor(tonumber(time[2]) / 1000)
local rate = tonumber(ARGV[1]) / 1000
local capacity = tonumber(ARGV[2])
local state = redis.call('HMGET', KEYS[1], 'tokens', 'updated')
local tokens = tonumber(state[1]) or capacity
local updated = tonumber(state[2]) or now
now = math.max(now, updated)
tokens = math.min(capacity, tokens + (now - updated) * rate)
local allowed = 0
local retry = 0
if tokens >= 1 then
    tokens = tokens - 1
    allowed = 1
else
    retry = math.ceil((1 - tokens) / rate)
end
redis.call('HSET', KEYS[1], 'tokens', tokens, 'updated', now)
redis.call('PEXPIRE', KEYS[1], math.ceil(capacity / rate))
return {allowed, retry}
""";

        private readonly IDatabase _database = database;
        private readonly string _rootKey = rootKey;

        public async Task<RateLimitDecision> AcquireAsync(
            string key,
            RateLimitPolicy policy,
            CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            var result = (RedisResult[])await _database.ScriptEvaluateAsync(
                AcquireScript,
                [(RedisKey)(_rootKey + key)],
                [
                    (RedisValue)policy.TokensPerSecond!.Value,
                    (RedisValue)policy.BurstCapacity!.Value
                ]);

            // Redis returns the retry in milliseconds; it is rounded up to at least one second, so
            // 1500 becomes 2.
            var allowed = (int)result[0] == 1;

            return new RateLimitDecision(
                allowed,
                allowed ? 0 : Math.Max(1, (int)Math.Ceiling((double)result[1] / 1000)),
                "redis");
        }
    }
}
