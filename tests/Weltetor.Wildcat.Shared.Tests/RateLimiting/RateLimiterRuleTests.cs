/*
 * Tests the batch acquire rules directly on RedisRateLimitStore against a local Redis. Then it
 * tests DistributedRateLimiter's answers when its store throws a connection error on every call.
 * The first test gets a fresh key root, and its finally block deletes the keys it may have
 * created.
 */
using Microsoft.Extensions.Options;
using StackExchange.Redis;
using Weltetor.Wildcat.Shared.RateLimiting;
using Xunit;

namespace Weltetor.Wildcat.Shared.Tests.RateLimiting;

/// <summary>The batch's rules in the Redis script, and the failure modes when the store fails.</summary>
public class RateLimiterRuleTests
{
    /// <summary>
    /// At 0.01 tokens a second, one token takes 100 seconds to refill.
    /// </summary>
    private static RateLimitPolicy Policy(int burst, bool enforce = true) => new() { TokensPerSecond = 0.01, BurstCapacity = burst, Enforce = enforce };

    [Fact]
    public async Task Batch_takes_tokens_only_when_admitted_and_never_from_peek_buckets()
    {
        var database = (await ConnectionMultiplexer.ConnectAsync("127.0.0.1:6379")).GetDatabase();
        var root = $"rl-rule-tests-{Guid.NewGuid():N}:";
        var store = new RedisRateLimitStore(database, root);
        // Bucket a has a burst of 1, p is a peek bucket, b has a burst of 2, and s is not
        // enforced.
        RateLimitBucket[] buckets = [new("a", "x", Policy(1)), new("p", "x", Policy(1), Peek: true), new("b", "x", Policy(2)), new("s", "x", Policy(1, false))];
        string[] keys = ["a", "p", "b", "s"];

        try
        {
            // Every bucket starts full, so the first call is admitted.
            Assert.True((await store.AcquireManyAsync("ns:", keys, buckets, [], default)).Allowed);

            var second = await store.AcquireManyAsync("ns:", keys, buckets, [], default);
            Assert.False(second.Allowed);
            // Buckets a and s each spent their single token, b still holds one, and the peek
            // bucket is not reported empty. The call is rejected because a is enforced; s alone
            // would not reject.
            Assert.Equal([true, false, false, true], second.Empty);
            // One token at 0.01 a second is about 100 seconds away.
            Assert.InRange(second.RetryAfterSeconds, 99, 100);

            // The rejected call took nothing from b, and the peek bucket was never written.
            Assert.InRange((double)await database.HashGetAsync(root + "b", "tokens"), 0.99, 1.01);
            Assert.False(await database.KeyExistsAsync(root + "p"));
        }
        finally
        {
            // Deletes all four keys, whether the assertions passed or not.
            await database.KeyDeleteAsync(keys.Select(key => (RedisKey)(root + key)).ToArray());
        }
    }

    [Theory]
    [InlineData(RateLimitFailureMode.Reject, false, 7)]
    [InlineData(RateLimitFailureMode.Allow, true, 0)]
    public async Task Failing_store_answers_by_failure_mode_and_shadow_buckets_never_reject(RateLimitFailureMode mode, bool allowed, int retry)
    {
        var options = Options.Create(new DistributedRateLimitOptions
        {
            Namespace = "rule-tests", FailureMode = mode, RedisRetrySeconds = 7, Policies = { ["p"] = Policy(1) }
        });
        // The fallback gets the same options, but only FailureMode decides the outcome here.
        var limiter = new DistributedRateLimiter(new FailingStore(), new RateLimitFallback(TimeProvider.System, options), options,
            new RateLimitMetrics(Prometheus.Metrics.NewCustomRegistry(), options), TimeProvider.System, Serilog.Core.Logger.None);

        var decision = await limiter.AcquireManyAsync([new RateLimitBucket("p", "x", Policy(1))], [], default);
        // Reject answers with RedisRetrySeconds (7) as the retry time. Allow admits with 0. Both
        // report the backend as unavailable.
        Assert.Equal((allowed, retry, "unavailable"), (decision.Allowed, decision.RetryAfterSeconds, decision.Backend));
        // A bucket whose policy is not enforced is admitted even under Reject.
        Assert.True((await limiter.AcquireManyAsync([new RateLimitBucket("p", "x", Policy(1, false))], [], default)).Allowed);
    }

    /// <summary>
    /// Every method throws the connection exception a down Redis would give.
    /// </summary>
    private sealed class FailingStore : IRateLimitStore
    {
        public Task<RateLimitDecision> AcquireAsync(string key, RateLimitPolicy policy, CancellationToken cancellationToken) =>
            throw new RedisConnectionException(ConnectionFailureType.UnableToConnect, "down");

        public Task<RateLimitBatchDecision> AcquireManyAsync(string prefix, IReadOnlyList<string> keys, IReadOnlyList<RateLimitBucket> buckets,
            IReadOnlyList<string> callerHashes, CancellationToken cancellationToken) =>
            throw new RedisConnectionException(ConnectionFailureType.UnableToConnect, "down");

        public Task<IReadOnlyDictionary<string, string>> GetOverridesAsync(string prefix, CancellationToken cancellationToken) =>
            throw new RedisConnectionException(ConnectionFailureType.UnableToConnect, "down");
    }
}
