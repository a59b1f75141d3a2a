/*
 * Keeps per-process token buckets that stand in for Redis buckets when the limiter's failure mode
 * routes here. Every method runs under one lock over a bounded map of per-key buckets plus one
 * overflow bucket per policy name. Each bucket refills at the policy's rate and burst multiplied
 * by FallbackMultiplier, and its state is never shared with Redis or other processes.
 */
using Microsoft.Extensions.Options;

namespace Weltetor.Wildcat.Shared.RateLimiting;

/// <summary>Provides bounded instance-local protection during Redis outages.</summary>
public sealed class RateLimitFallback(
    TimeProvider time,
    IOptions<DistributedRateLimitOptions> options)
{
    private readonly TimeProvider _time = time;
    private readonly DistributedRateLimitOptions _options = options.Value;
    private readonly object _sync = new();
    private readonly Dictionary<string, TokenBucket> _buckets = new();
    private readonly Dictionary<string, TokenBucket> _overflow = new();
    private long _lastSweep;

    public RateLimitDecision Acquire(string key, string policyName)
    {
        lock (_sync)
        {
            var now = _time.GetTimestamp();

            return GetBucket(key, policyName, _options.GetPolicy(policyName), now).Acquire(_time, now);
        }
    }

    /// <summary>
    /// The local form of <see cref="IRateLimitStore.AcquireManyAsync"/>, over each bucket's own policy; there is no
    /// block or allow list here.
    /// </summary>
    public RateLimitBatchDecision AcquireMany(IReadOnlyList<string> keys, IReadOnlyList<RateLimitBucket> buckets)
    {
        lock (_sync)
        {
            var now = _time.GetTimestamp();
            var local = new TokenBucket[buckets.Count];
            var empty = new bool[buckets.Count];
            var allowed = true;
            var retry = 0;

            for (var index = 0; index < buckets.Count; index++)
            {
                local[index] = GetBucket(keys[index], buckets[index].PolicyName, buckets[index].Policy, now);
                var probe = local[index].Probe(_time, now);
                empty[index] = !probe.Allowed;

                if (empty[index] && buckets[index].Policy.Enforce)
                {
                    allowed = false;
                    // The wait is the longest among enforced empty buckets, e.g. waits of 2 and 5
                    // seconds give 5.
                    retry = Math.Max(retry, probe.RetryAfterSeconds);
                }
            }

            // Tokens are taken only once every bucket has passed, so a refusal charges nothing;
            // peek buckets and empty unenforced buckets are skipped.
            for (var index = 0; allowed && index < buckets.Count; index++)
            {
                if (!buckets[index].Peek && !empty[index])
                {
                    local[index].Acquire(_time, now);
                }
            }

            return new RateLimitBatchDecision(allowed, retry, "fallback", empty);
        }
    }

    private TokenBucket GetBucket(string key, string policyName, RateLimitPolicy policy, long now)
    {
        // A multiplied per-process limit derives the outage ceiling from the
        // configured distributed capacity; it is not an independent quota.
        var rate = policy.TokensPerSecond!.Value * _options.FallbackMultiplier;
        // With multiplier 10, a policy of 2 tokens per second and burst 5 gives 20 per second and
        // a burst of 50; the ! relies on the limiter sending only configured policies here.
        var burst = policy.BurstCapacity!.Value * _options.FallbackMultiplier;

        // The fixed-size map remains bounded under distributed high-cardinality
        // keys; the overflow bucket is the shared per-policy fallback.
        if (_buckets.Count >= _options.MaximumFallbackBuckets &&
            _time.GetElapsedTime(_lastSweep, now) >= TimeSpan.FromSeconds(1))
        {
            // Only buckets refilled to capacity are dropped, which loses nothing since a new
            // bucket also starts full; sweeps run only when the map is full, at most once per
            // second.
            List<string> removable = [];

            foreach (var pair in _buckets)
            {
                if (pair.Value.IsFull(_time, now))
                {
                    removable.Add(pair.Key);
                }
            }

            foreach (var value in removable)
            {
                _ = _buckets.Remove(value);
            }

            _lastSweep = now;
        }

        if (!_buckets.TryGetValue(key, out var bucket))
        {
            // Still full after sweeping: unseen keys share one overflow bucket per policy name,
            // whose rate and burst are fixed when first created and which is never removed.
            if (_buckets.Count >= _options.MaximumFallbackBuckets)
            {
                if (!_overflow.TryGetValue(policyName, out bucket))
                {
                    bucket = new TokenBucket(rate, burst, now);
                    _overflow.Add(policyName, bucket);
                }

                return bucket;
            }

            bucket = new TokenBucket(rate, burst, now);
            _buckets.Add(key, bucket);
        }

        return bucket;
    }
}

/// <summary>
/// Refilling token counter on TimeProvider timestamps; it starts full and has no locking, so
/// RateLimitFallback uses it only under its lock.
/// </summary>
internal sealed class TokenBucket(double rate, int capacity, long timestamp)
{
    private readonly double _rate = rate;
    private readonly int _capacity = capacity;
    private double _tokens = capacity;
    private long _updated = timestamp;

    public bool IsFull(TimeProvider time, long now) => Available(time, now) >= _capacity;

    public RateLimitDecision Acquire(TimeProvider time, long now)
    {
        var decision = Probe(time, now);

        if (decision.Allowed)
        {
            _tokens--;
        }

        return decision;
    }

    /// <summary>Refills, then tells whether a token is there without taking it.</summary>
    public RateLimitDecision Probe(TimeProvider time, long now)
    {
        // Refill is lazy: credit for the elapsed time is added and the clock moved to now, so
        // probing never loses tokens.
        _tokens = Available(time, now);
        _updated = now;

        if (_tokens >= 1)
        {
            return new RateLimitDecision(true, 0, "fallback");
        }

        // The missing fraction of a token becomes whole seconds, at least 1; e.g. 0.25 tokens at
        // 0.5 per second gives ceil(0.75 / 0.5) = 2.
        return new RateLimitDecision(
            false,
            Math.Max(1, (int)Math.Ceiling((1 - _tokens) / _rate)),
            "fallback");
    }

    private double Available(TimeProvider time, long now)
    {
        // Negative elapsed time counts as zero, and the refill is capped at capacity.
        var elapsed = Math.Max(0d, time.GetElapsedTime(_updated, now).TotalSeconds);

        return Math.Min(_capacity, _tokens + (elapsed * _rate));
    }
}
