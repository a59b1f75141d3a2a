/*
 * Registers the gauges, counters and histograms that CircuitBreaker later looks up by name, and
 * returns the same manager so calls can chain. Call it before any breaker is constructed, because
 * the constructor resolves each metric only once and keeps whatever that lookup returned.
 */
using System.Diagnostics.CodeAnalysis;
using Weltetor.Wildcat.Shared.Metrics;

namespace Weltetor.Wildcat.Shared.Cache.Resilience.Extensions;

/// <summary>
/// Provides extensions on <see cref="IMetricsManager"/> for setting up the
/// cache circuit breaker and operation metrics.
/// </summary>
public static class CacheMetricsManagerExtensions
{
   /// <summary>
   /// Initializes the cache circuit breaker and operation metrics.
   /// </summary>
   public static IMetricsManager InitializeCacheCircuitBreakerMetrics(
      [NotNull] this IMetricsManager metricsManager)
   {
      ArgumentNullException.ThrowIfNull(metricsManager);

      // Idempotent, so registration from more than one place cannot
      // late-register a second copy of the circuit metrics.
      if (metricsManager.GetMetric(CacheCircuitBreakerMetrics.StateGauge) is not null)
      {
         // Only the state gauge is checked, so its presence stands for the whole set, and a
         // manager that holds it but lacks the others returns here without gaining them.
         return metricsManager;
      }

      // The breaker writes its state cast to int here, and Reset writes 0 directly.
      metricsManager.InitializeGauge(
         CacheCircuitBreakerMetrics.StateGauge,
         "Cache circuit breaker state: 0 closed, 1 open, 2 half-open");

      metricsManager.InitializeGauge(
         CacheCircuitBreakerMetrics.ModeGauge,
         "Cache circuit breaker mode: 0 disabled, 1 observe, 2 enforce");

      // It is written after every recorded success or failure outside Disabled mode: with 3
      // failures among 12 outcomes in the window it reads 0.25, and an empty window reads 0.
      metricsManager.InitializeGauge(
         CacheCircuitBreakerMetrics.FailureRatioGauge,
         "Cache circuit breaker rolling-window failure ratio as of the last recorded operation");

      metricsManager.InitializeCounter(
         CacheCircuitBreakerMetrics.DecisionsCounter,
         "Cache operations allowed, blocked, or that would have been blocked if the breaker were enforcing",
         CacheCircuitBreakerMetrics.DecisionLabel);

      metricsManager.InitializeCounter(
         CacheCircuitBreakerMetrics.TransitionsCounter,
         "Cache circuit breaker state transitions",
         CacheCircuitBreakerMetrics.TransitionLabel);

      metricsManager.InitializeCounter(
         CacheCircuitBreakerMetrics.ShadowSuppressedCounter,
         "Cache operation outcomes reported while the circuit was open, which an enforcing breaker would never have observed",
         CacheCircuitBreakerMetrics.OutcomeLabel);

      // This histogram is unlabelled and observed only when a successful probe closes the circuit,
      // with buckets from one second to thirty minutes.
      metricsManager.InitializeHistogram(
         CacheCircuitBreakerMetrics.OpenEpisodeMillisecondsHistogram,
         "Duration in milliseconds of a cache circuit breaker unhealthy episode, across all of its reopens",
         CacheCircuitBreakerMetrics.OpenEpisodeBuckets);

      metricsManager.InitializeHistogram(
         CacheCircuitBreakerMetrics.OperationDurationMillisecondsHistogram,
         "Cache operation latency in milliseconds. The timeout and hedge_lost series are censored at the timeout and hedge delay",
         CacheCircuitBreakerMetrics.OperationDurationBuckets,
         CacheCircuitBreakerMetrics.OutcomeLabel);

      metricsManager.InitializeCounter(
         CacheCircuitBreakerMetrics.OperationOutcomesCounter,
         "Cache operation outcomes",
         CacheCircuitBreakerMetrics.OutcomeLabel);

      // The breaker increments this once per RecordCacheError call, labelled with the error kind
      // it is given.
      metricsManager.InitializeCounter(
         CacheCircuitBreakerMetrics.OperationErrorsCounter,
         "Failed cache operations by coarse cause",
         CacheCircuitBreakerMetrics.ErrorKindLabel);

      return metricsManager;
   }
}
