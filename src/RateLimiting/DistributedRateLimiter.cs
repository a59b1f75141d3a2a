/*
 * Admits requests against named token-bucket policies kept in Redis, and uses the configured
 * failure mode while Redis fails. Each public call builds keys under Namespace:rate-limit:v1:,
 * skips policies lacking rate or burst, and routes the store call through StoreAsync. StoreAsync
 * applies the timeout and, after a Redis or timeout error, opens a retry window shared by every
 * call on this limiter. Outcomes go to metrics and debug logs, and policies that are not enforced
 * are admitted even when they would reject.
 */
using Microsoft.Extensions.Options;
using Serilog;
using StackExchange.Redis;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.RateLimiting
{
    /// <summary>Applies redundant shared/local limits without making Redis a whole-service hard dependency.</summary>
    public sealed class DistributedRateLimiter(
        IRateLimitStore store,
        RateLimitFallback fallback,
        IOptions<DistributedRateLimitOptions> options,
        RateLimitMetrics metrics,
        TimeProvider time,
        ILogger logger)
    {
        private readonly IRateLimitStore _store = store;
        private readonly RateLimitFallback _fallback = fallback;
        /// <summary>
        /// Options are checked again here, so a limiter built outside the options pipeline still
        /// refuses invalid settings.
        /// </summary>
        private readonly DistributedRateLimitOptions _options = options.Value.IsValid()
            ? options.Value
            : throw new ArgumentException("Invalid distributed rate limit configuration.", nameof(options));
        private readonly RateLimitMetrics _metrics = metrics;
        private readonly TimeProvider _time = time;
        private readonly ILogger _logger = logger;
        private readonly object _sync = new();
        /// <summary>
        /// Instant before which StoreAsync skips Redis; it starts at the default value, so the
        /// first call goes to the store. Read and written only under _sync.
        /// </summary>
        private DateTimeOffset _retryAt;

        /// <summary>
        /// Single-bucket admission; e.g. key user-7 under policy login in namespace api becomes the
        /// bucket api:rate-limit:v1:login:user-7.
        /// </summary>
        public async Task<RateLimitDecision> AcquireAsync(
            string key,
            string policyName,
            CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            var policy = _options.GetPolicy(policyName);
            ArgumentException.ThrowIfNullOrEmpty(key);

            key = $"{_options.Namespace}:rate-limit:v1:{policyName}:{key}";

            // A policy without both rate and burst is only observed: admitted with backend none,
            // counted as observe, never sent to Redis.
            if (!policy.IsConfigured)
            {
                _logger.Debug("Rate limit admission {BucketKey} {Policy} {Outcome} {Backend}", key, policyName, "observe", "none");
                _metrics.Record(policyName, "observe", "none");
                return new(true, 0, "none");
            }

            var decision = await StoreAsync(
                ct => _store.AcquireAsync(key, policy, ct),
                () => AcquireDegraded(key, policyName),
                cancellationToken);

            // The label reflects the bucket's own answer, so an unenforced policy that would have
            // refused is counted as would_reject.
            var outcome = decision.Allowed ? "allowed" : policy.Enforce ? "rejected" : "would_reject";
            _logger.Debug("Rate limit admission {BucketKey} {Policy} {Outcome} {Backend}", key, policyName, outcome, decision.Backend);
            _metrics.Record(policyName, outcome, decision.Backend);

            // A refusal passes through only for enforced policies; others are rewritten to allowed
            // with no retry, keeping the backend label.
            return policy.Enforce
                ? decision
                : decision with { Allowed = true, RetryAfterSeconds = 0 };
        }

        /// <summary>
        /// One decision over all <paramref name="buckets"/>, whose empty flags are read back by index: peek buckets
        /// only probe, shadow buckets (not enforced) never reject, and a caller in <paramref name="callerHashes"/> on
        /// the block or allow list is rejected or admitted without charging any bucket.
        /// </summary>
        public async Task<RateLimitBatchDecision> AcquireManyAsync(
            IReadOnlyList<RateLimitBucket> buckets,
            IReadOnlyList<string> callerHashes,
            CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // Policies with neither rate nor burst are only counted, never sent to the store.
            var limited = new List<int>(buckets.Count);

            for (var index = 0; index < buckets.Count; index++)
            {
                if (buckets[index].Policy.IsConfigured)
                {
                    limited.Add(index);
                }
                else
                {
                    _metrics.Record(buckets[index].PolicyName, "observe", "none");
                }
            }

            // Nothing to check, so the store is skipped; with caller hashes but no limited bucket
            // the store is still called, so block and allow lists apply.
            if (limited.Count == 0 && callerHashes.Count == 0)
            {
                return new RateLimitBatchDecision(true, 0, "none", new bool[buckets.Count]);
            }

            var batch = limited.Select(index => buckets[index]).ToList();
            // Same key layout as AcquireAsync, so both paths read and write the same bucket for a
            // given policy and key.
            var keys = batch.Select(bucket => $"{Prefix}{bucket.PolicyName}:{bucket.Key}").ToList();
            var decision = await StoreAsync(
                token => _store.AcquireManyAsync(Prefix, keys, batch, callerHashes, token),
                () => AcquireManyDegraded(keys, batch),
                cancellationToken);

            // A blocked caller is counted once under the blocked admission policy; the store then
            // returns no bucket flags, so every flag below stays false.
            if (decision.Blocked)
            {
                _logger.Debug("Rate limit admission {Policy} {Outcome} {Backend}", Admission.AdmissionPolicies.Blocked, "rejected", decision.Backend);
                _metrics.Record(Admission.AdmissionPolicies.Blocked, "rejected", decision.Backend);
            }

            // The store's flags follow the limited buckets; they are spread back over the planned list.
            var empty = new bool[buckets.Count];

            // Flag i belongs to buckets[limited[i]]; e.g. with buckets A (unconfigured), B and C,
            // limited is [1, 2] and flag 0 goes to B. The second bound stops at however many flags
            // the store returned.
            for (var index = 0; index < limited.Count && index < decision.Empty.Count; index++)
            {
                var bucket = buckets[limited[index]];
                var outcome = !decision.Empty[index] ? "allowed" : bucket.Policy.Enforce ? "rejected" : "would_reject";
                empty[limited[index]] = decision.Empty[index];
                _logger.Debug("Rate limit admission {BucketKey} {Policy} {Outcome} {Backend}", keys[index], bucket.PolicyName, outcome, decision.Backend);
                _metrics.Record(bucket.PolicyName, outcome, decision.Backend);
            }

            return decision with { Empty = empty };
        }

        /// <summary>
        /// Takes one token from <paramref name="bucket"/> outside admission, e.g. for a failed sign-in.
        /// </summary>
        public async Task ChargeAsync(RateLimitBucket bucket, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (!bucket.Policy.IsConfigured)
            {
                return;
            }

            // Peek is cleared so the bucket is written and a token taken if one is there, and no
            // caller hashes are passed, so block and allow lists are skipped; the decision is
            // discarded.
            IReadOnlyList<RateLimitBucket> batch = [bucket with { Peek = false }];
            IReadOnlyList<string> keys = [$"{Prefix}{bucket.PolicyName}:{bucket.Key}"];
            await StoreAsync(
                token => _store.AcquireManyAsync(Prefix, keys, batch, [], token),
                () => AcquireManyDegraded(keys, batch),
                cancellationToken);
        }

        /// <summary>Policy name ("*" for all) to override JSON, kept in Redis under this limiter's namespace.</summary>
        public Task<IReadOnlyDictionary<string, string>> GetOverridesAsync(CancellationToken cancellationToken) =>
            _store.GetOverridesAsync(Prefix, cancellationToken)
                .WaitAsync(TimeSpan.FromMilliseconds(_options.RedisTimeoutMilliseconds), cancellationToken);

        private string Prefix => $"{_options.Namespace}:rate-limit:v1:";

        /// <summary>
        /// A store call with its timeout and retry window; while Redis is unavailable the degraded answer is used.
        /// </summary>
        private async Task<T> StoreAsync<T>(Func<CancellationToken, Task<T>> call, Func<T> degraded, CancellationToken cancellationToken)
        {
            // While the retry window is open the degraded answer is returned without calling
            // Redis.
            lock (_sync)
            {
                if (_time.GetUtcNow() < _retryAt)
                {
                    return degraded();
                }
            }

            try
            {
                // WaitAsync gives up after RedisTimeoutMilliseconds with TimeoutException, handled
                // below like a Redis error; the store call itself keeps running.
                return await call(cancellationToken)
                    .WaitAsync(
                        TimeSpan.FromMilliseconds(_options.RedisTimeoutMilliseconds),
                        cancellationToken);
            }
            catch (Exception exception) when (exception is RedisException or TimeoutException)
            {
                // A caller that cancelled meanwhile gets OperationCanceledException rather than a
                // degraded answer.
                cancellationToken.ThrowIfCancellationRequested();

                lock (_sync)
                {
                    // Only the first failure after the window closes reopens it, so concurrent
                    // failures count and log once per window, e.g. at most once every 5 seconds
                    // with the default retry.
                    if (_time.GetUtcNow() >= _retryAt)
                    {
                        _retryAt = _time.GetUtcNow().AddSeconds(_options.RedisRetrySeconds);
                        _metrics.RedisFailed();
                        _logger.Warning(
                            exception,
                            "Rate limiting Redis is unavailable for {RateLimitNamespace}; using {FailureMode}",
                            _options.Namespace,
                            _options.FailureMode);
                    }
                }

                return degraded();
            }
        }

        /// <summary>
        /// The batch form of <see cref="AcquireDegraded"/>: with Reject only enforced buckets refuse.
        /// </summary>
        private RateLimitBatchDecision AcquireManyDegraded(IReadOnlyList<string> keys, IReadOnlyList<RateLimitBucket> buckets)
        {
            // Reject refuses only when some bucket is enforced, asking the caller to wait
            // RedisRetrySeconds; no bucket was read, so every empty flag is false. Other modes use
            // the local fallback.
            var enforced = buckets.Any(bucket => bucket.Policy.Enforce);

            return _options.FailureMode switch
            {
                RateLimitFailureMode.Allow => new RateLimitBatchDecision(true, 0, "unavailable", new bool[buckets.Count]),
                RateLimitFailureMode.Reject => new RateLimitBatchDecision(!enforced, enforced ? _options.RedisRetrySeconds : 0, "unavailable", new bool[buckets.Count]),
                _ => _fallback.AcquireMany(keys, buckets)
            };
        }

        /// <summary>
        /// In Reject mode this form refuses regardless of Enforce, but AcquireAsync then admits
        /// unenforced policies anyway.
        /// </summary>
        private RateLimitDecision AcquireDegraded(string key, string policyName) => _options.FailureMode switch
        {
            RateLimitFailureMode.Allow => new RateLimitDecision(true, 0, "unavailable"),
            RateLimitFailureMode.Reject => new RateLimitDecision(false, _options.RedisRetrySeconds, "unavailable"),
            _ => _fallback.Acquire(key, policyName)
        };
    }
}
