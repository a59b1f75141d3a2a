/*
 * Holds the cache store's Redis settings: the shared Redis connection options plus a nested group
 * of circuit-breaker and hedged-read timings, with defaults set by a parameterless constructor.
 */
using Weltetor.Wildcat.Shared.Cache.Resilience;
using Weltetor.Wildcat.Shared.Databases.Redis;

namespace Weltetor.Wildcat.Shared.Cache.ConfigurationOptions;

/// <summary>
/// Redis settings for the cache store.
/// </summary>
public class CacheRedisConnectionOptions : RedisConnectionOptions
{
    public const string SectionName = "CacheRedisConnection";

    public CircuitBreakerOptions CircuitBreaker { get; init; } = new();

    /// <summary>
    /// Settings of the cache circuit breaker and of the interceptors' hedged reads.
    /// </summary>
    public class CircuitBreakerOptions(int minimumThroughput, long openDurationMilliseconds, int cacheOperationTimeoutMilliseconds, int hedgeDelayMilliseconds)
    {
        /// <summary>
        /// Chains to the primary constructor with the defaults: minimum throughput 5, open duration
        /// 30000 ms, operation timeout 250 ms and hedge delay 50 ms.
        /// </summary>
        public CircuitBreakerOptions() : this(5, 30000L, 250, 50)
        {
        }

        /// <summary>
        /// Mode, FailureRatio and SamplingDurationMilliseconds are not constructor parameters, so
        /// both constructors leave them at these initializers unless init sets them.
        /// </summary>
        public CircuitBreakerMode Mode { get; init; } = CircuitBreakerMode.Observe;

        public long OpenDurationMilliseconds { get; init; } = openDurationMilliseconds;

        public double FailureRatio { get; init; } = 0.5d;

        public int MinimumThroughput { get; init; } = minimumThroughput;

        public int SamplingDurationMilliseconds { get; init; } = 30000;

        public int HedgeDelayMilliseconds { get; init; } = hedgeDelayMilliseconds;

        public int CacheOperationTimeoutMilliseconds { get; init; } = cacheOperationTimeoutMilliseconds;
    }
}
