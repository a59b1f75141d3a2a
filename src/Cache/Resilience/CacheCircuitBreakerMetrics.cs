/*
 * Defines the metric names, label names and label values shared by the extension that registers
 * the cache breaker metrics and by the CircuitBreaker that records into them. If a metric is
 * registered under one constant and looked up under another, it goes unrecorded, because the
 * breaker skips any lookup that yields no metric of the expected type.
 */
namespace Weltetor.Wildcat.Shared.Cache.Resilience;

/// <summary>
/// Names, labels, label values and buckets of the cache circuit breaker and
/// cache operation metrics.
/// </summary>
public static class CacheCircuitBreakerMetrics
{
   public const string StateGauge = "cache_circuit_state";
   public const string ModeGauge = "cache_circuit_mode";
   public const string FailureRatioGauge = "cache_circuit_failure_ratio";
   public const string DecisionsCounter = "cache_circuit_decisions";
   public const string TransitionsCounter = "cache_circuit_transitions";
   public const string ShadowSuppressedCounter = "cache_circuit_shadow_suppressed";
   /// <summary>
   /// An open episode runs from a closed-to-open trip until a probe closes the circuit, so
   /// half-open-to-open reopens extend one episode rather than start a new one.
   /// </summary>
   public const string OpenEpisodeMillisecondsHistogram = "cache_circuit_open_episode_ms";
   public const string OperationDurationMillisecondsHistogram = "cache_operation_duration_ms";
   public const string OperationOutcomesCounter = "cache_operation_outcomes";
   public const string OperationErrorsCounter = "cache_operation_errors";

   public const string DecisionLabel = "decision";
   public const string TransitionLabel = "transition";
   public const string OutcomeLabel = "outcome";
   public const string ErrorKindLabel = "error_kind";

   /// <summary>
   /// would_block counts attempts that Observe mode lets through while the circuit would have
   /// blocked them, and blocked is used only in Enforce mode.
   /// </summary>
   public const string DecisionAllowed = "allowed";
   public const string DecisionBlocked = "blocked";
   public const string DecisionWouldBlock = "would_block";

   public const string TransitionClosedToOpen = "closed_open";
   public const string TransitionOpenToHalfOpen = "open_half_open";
   public const string TransitionHalfOpenToClosed = "half_open_closed";
   public const string TransitionHalfOpenToOpen = "half_open_open";

   public const string OutcomeHit = "hit";
   public const string OutcomeMiss = "miss";
   public const string OutcomeTimeout = "timeout";
   public const string OutcomeError = "error";
   public const string OutcomeHedgeLost = "hedge_lost";
   public const string OutcomeCancelled = "cancelled";

   /// <summary>
   /// These are label values of the suppressed counter, under the outcome label, for successes and
   /// failures reported while the circuit is open.
   /// </summary>
   public const string SuppressedSuccess = "success";
   public const string SuppressedFailure = "failure";

   public const string ErrorKindTimeout = "timeout";
   public const string ErrorKindConnection = "connection";
   public const string ErrorKindCancelled = "cancelled";
   public const string ErrorKindOther = "other";

   /// <summary>
   /// Gets the histogram buckets, in milliseconds, for cache operation latency.
   /// </summary>
   public static double[] OperationDurationBuckets =>
   [
      0.25, 0.5, 1d, 2d, 3d, 5d, 7.5, 10d, 15d, 25d, 50d, 75d, 100d, 150d, 200d, 300d, 500d, 1000d,
   ];

   /// <summary>
   /// Gets the histogram buckets, in milliseconds, for the duration of an open episode.
   /// </summary>
   public static double[] OpenEpisodeBuckets =>
   [
      1000d, 5000d, 15000d, 30000d, 60000d, 120000d, 300000d, 600000d, 1800000d,
   ];
}
