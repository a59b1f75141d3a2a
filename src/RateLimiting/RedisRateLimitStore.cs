/*
 * Implements the limiter's store as Lua scripts, so reading, refilling and writing buckets happen
 * in one atomic evaluation using the Redis server clock. Each bucket is a hash with tokens and
 * updated fields, expiring after one full refill time. All keys, including the block and allow
 * sets and the overrides hash, are prefixed with the root key given by the cache database.
 */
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
        /// Rate arrives per second and becomes tokens per millisecond to match the millisecond
        /// clock built from TIME; now never goes below the stored updated value, so a clock step
        /// back removes no tokens. Example: rate 2, capacity 10, 3 tokens stored 1500 ms ago gives
        /// min(10, 3 + 1500 * 0.002) = 6, one is taken and 5 stored. The key expires after capacity
        /// / rate milliseconds, by which time the bucket would be full again.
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

        /// <summary>
        /// The batch of <see cref="AcquireScript"/>: KEYS are the buckets, then the block and allow sets; ARGV is the
        /// bucket count, then rate, capacity, peek and enforce per bucket, then the caller hashes. A blocked caller is
        /// rejected and an allow-listed one admitted before any bucket is read. Returns allowed, retry in
        /// milliseconds, blocked, allow-listed, then one empty flag per bucket.
        /// </summary>
        public const string AcquireManyScript = """
local count = tonumber(ARGV[1])
local first = 2 + count * 4
for i = first, #ARGV do
    if redis.call('SISMEMBER', KEYS[count + 1], ARGV[i]) == 1 then
        return {0, 0, 1, 0}
    end
end
for i = first, #ARGV do
    if redis.call('SISMEMBER', KEYS[count + 2], ARGV[i]) == 1 then
        return {1, 0, 0, 1}
    end
end
local time = redis.call('TIME')
local now = tonumber(time[1]) * 1000 + math.floor(tonumber(time[2]) / 1000)
local result = {1, 0, 0, 0}
local tokens = {}
local updated = {}
for i = 1, count do
    local rate = tonumber(ARGV[i * 4 - 2]) / 1000
    local capacity = tonumber(ARGV[i * 4 - 1])
    local state = redis.call('HMGET', KEYS[i], 'tokens', 'updated')
    local last = tonumber(state[2]) or now
    updated[i] = math.max(now, last)
    tokens[i] = math.min(capacity, (tonumber(state[1]) or capacity) + (updated[i] - last) * rate)
    result[4 + i] = 0
    if tokens[i] < 1 then
        result[4 + i] = 1
        if ARGV[i * 4 + 1] == '1' then
            result[1] = 0
            result[2] = math.max(result[2], math.ceil((1 - tokens[i]) / rate))
        end
    end
end
for i = 1, count do
    if ARGV[i * 4] == '0' then
        local rate = tonumber(ARGV[i * 4 - 2]) / 1000
        if result[1] == 1 and tokens[i] >= 1 then
            tokens[i] = tokens[i] - 1
        end
        redis.call('HSET', KEYS[i], 'tokens', tokens[i], 'updated', updated[i])
        redis.call('PEXPIRE', KEYS[i], math.ceil(tonumber(ARGV[i * 4 - 1]) / rate))
    end
end
return result
""";

        /// <summary>Retry-After given to a caller on the block list.</summary>
        public const int BlockedRetrySeconds = 60;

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

            var allowed = (int)result[0] == 1;

            return new RateLimitDecision(
                allowed,
                allowed ? 0 : Math.Max(1, (int)Math.Ceiling((double)result[1] / 1000)),
                "redis");
        }

        public async Task<RateLimitBatchDecision> AcquireManyAsync(string prefix, IReadOnlyList<string> keys,
            IReadOnlyList<RateLimitBucket> buckets, IReadOnlyList<string> callerHashes, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // The set keys follow the bucket keys, so the script finds them at KEYS[n+1] and
            // KEYS[n+2]; under the prefix there is one block and allow list per namespace.
            var redisKeys = keys.Select(key => (RedisKey)(_rootKey + key))
                .Append(_rootKey + prefix + "blocked")
                .Append(_rootKey + prefix + "allowed")
                .ToArray();
            // For bucket i, counting from 1, rate sits at ARGV[4i-2], capacity at 4i-1, peek at 4i
            // and enforce at 4i+1; with two buckets the caller hashes start at ARGV[10].
            var values = new List<RedisValue> { buckets.Count };

            foreach (var bucket in buckets)
            {
                values.Add(bucket.Policy.TokensPerSecond!.Value);
                values.Add(bucket.Policy.BurstCapacity!.Value);
                values.Add(bucket.Peek ? 1 : 0);
                values.Add(bucket.Policy.Enforce ? 1 : 0);
            }

            values.AddRange(callerHashes.Select(hash => (RedisValue)hash));

            // The script refills peek buckets in memory but never writes them, and takes a token
            // only when the whole batch is allowed and that bucket still holds one.
            var result = (RedisResult[])await _database.ScriptEvaluateAsync(AcquireManyScript, redisKeys, values.ToArray());
            var allowed = (int)result[0] == 1;
            var blocked = (int)result[2] == 1;

            // Retry comes in milliseconds and is rounded up to whole seconds, at least 1, e.g.
            // 1200 ms gives 2; a blocked caller gets BlockedRetrySeconds. The flags after index 3
            // are per bucket and absent for a blocked or allow-listed caller.
            return new RateLimitBatchDecision(
                allowed,
                blocked ? BlockedRetrySeconds : allowed ? 0 : Math.Max(1, (int)Math.Ceiling((double)result[1] / 1000)),
                "redis",
                result.Skip(4).Select(empty => (int)empty == 1).ToArray(),
                blocked,
                (int)result[3] == 1);
        }

        public async Task<IReadOnlyDictionary<string, string>> GetOverridesAsync(string prefix, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            var entries = await _database.HashGetAllAsync(_rootKey + prefix + "overrides");

            // A missing overrides hash yields an empty dictionary.
            return entries.ToDictionary(entry => (string)entry.Name!, entry => (string)entry.Value!, StringComparer.Ordinal);
        }
    }
}
