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
        private readonly DistributedRateLimitOptions _options = options.Value.IsValid()
            ? options.Value
            : throw new ArgumentException("Invalid distributed rate limit configuration.", nameof(options));
        private readonly RateLimitMetrics _metrics = metrics;
        private readonly TimeProvider _time = time;
        private readonly ILogger _logger = logger;
        private readonly object _sync = new();
        private DateTimeOffset _retryAt;

        public async Task<RateLimitDecision> AcquireAsync(
            string key,
            string policyName,
            CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            var policy = _options.GetPolicy(policyName);
            ArgumentException.ThrowIfNullOrEmpty(key);

            // The versioned prefix keeps rate-limit buckets apart from other keys and keeps
            // policies from sharing one caller's bucket.
            key = $"{_options.Namespace}:rate-limit:v1:{policyName}:{key}";

            // A policy with neither rate nor burst is only counted, never limited.
            if (!policy.IsConfigured)
            {
                _logger.Debug("Rate limit admission {BucketKey} {Policy} {Outcome} {Backend}", key, policyName, "observe", "none");
                _metrics.Record(policyName, "observe", "none");
                return new(true, 0, "none");
            }

            RateLimitDecision decision;
            var degraded = false;

            // The lock is released before awaiting, so concurrent callers may all try Redis just
            // before the retry window opens.
            lock (_sync)
            {
                degraded = _time.GetUtcNow() < _retryAt;
            }

            if (!degraded)
            {
                try
                {
                    // WaitAsync abandons the wait after the timeout but does not cancel the script
                    // already sent to Redis.
                    decision = await _store.AcquireAsync(key, policy, cancellationToken)
                        .WaitAsync(
                            TimeSpan.FromMilliseconds(_options.RedisTimeoutMilliseconds),
                            cancellationToken);
                }
                catch (Exception exception) when (exception is RedisException or TimeoutException)
                {
                    // A caller's cancellation surfacing as a timeout is rethrown rather than
                    // treated as a Redis outage.
                    cancellationToken.ThrowIfCancellationRequested();

                    lock (_sync)
                    {
                        // Only the first failure per retry window logs, counts and extends the
                        // window, so an outage produces one warning per window.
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

                    decision = AcquireDegraded(key, policyName);
                }
            }
            else
            {
                decision = AcquireDegraded(key, policyName);
            }

            var outcome = decision.Allowed ? "allowed" : policy.Enforce ? "rejected" : "would_reject";
            _logger.Debug("Rate limit admission {BucketKey} {Policy} {Outcome} {Backend}", key, policyName, outcome, decision.Backend);
            _metrics.Record(policyName, outcome, decision.Backend);

            // Non-enforced policies still record the real outcome as would_reject, but the caller
            // is always admitted.
            return policy.Enforce
                ? decision
                : decision with { Allowed = true, RetryAfterSeconds = 0 };
        }

        /// <summary>
        /// Any failure mode other than Allow or Reject uses the in-process buckets.
        /// </summary>
        private RateLimitDecision AcquireDegraded(string key, string policyName) => _options.FailureMode switch
        {
            RateLimitFailureMode.Allow => new RateLimitDecision(true, 0, "unavailable"),
            RateLimitFailureMode.Reject => new RateLimitDecision(false, _options.RedisRetrySeconds, "unavailable"),
            _ => _fallback.Acquire(key, policyName)
        };
    }
}
