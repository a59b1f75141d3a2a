using System.Diagnostics;
using Weltetor.Wildcat.Shared.Metrics;
using Weltetor.Wildcat.Shared.Metrics.Counters;
using Weltetor.Wildcat.Shared.Metrics.Gauges;
using Weltetor.Wildcat.Shared.Metrics.Histograms;
using CacheRedisConnectionOptions = Weltetor.Wildcat.Shared.Cache.ConfigurationOptions.CacheRedisConnectionOptions;

namespace Weltetor.Wildcat.Shared.Cache.Resilience;

/// <summary>
/// Tracks the recent success and failure rate of cache operations and, once
/// configured to enforce, decides whether further attempts should be given to an
/// unhealthy dependency.
/// </summary>
public sealed class CircuitBreaker
{
   /// <summary>
   /// Ten fixed buckets each covering a tenth of the sampling duration; old outcomes age out one
   /// bucket at a time rather than one operation at a time, so the effective window is between nine
   /// and ten tenths of the configured span.
   /// </summary>
   private sealed class RollingWindow
   {
      private const int BucketCount = 10;

      /// <summary>
      /// Held in Stopwatch ticks so bucket arithmetic uses GetTimestamp directly without converting
      /// each call.
      /// </summary>
      private readonly long _bucketDurationTicks;
      private readonly int[] _successes = new int[BucketCount];
      private readonly int[] _failures = new int[BucketCount];

      private long _bucketStartTimestamp;
      private int _currentBucketIndex;

      /// <summary>
      /// Initializes a new instance of the <see cref="RollingWindow"/> class.
      /// </summary>
      /// <param name="samplingDuration">The total span covered by the window.</param>
      public RollingWindow(TimeSpan samplingDuration)
      {
         var bucketDurationSeconds = samplingDuration.TotalSeconds / BucketCount;
         // Clamped to one tick so a tiny sampling duration cannot make Advance divide by zero.
         _bucketDurationTicks = Math.Max(
            1L,
            (long)(Stopwatch.Frequency * bucketDurationSeconds));
         _bucketStartTimestamp = Stopwatch.GetTimestamp();
      }

      /// <summary>
      /// Gets the total number of recorded operations and the portion that failed,
      /// across every bucket of the window.
      /// </summary>
      public (int Total, int Failures) Totals
      {
         get
         {
            // Advancing first discards buckets that expired since the last call, so totals never
            // include stale outcomes even when no operation was recorded recently.
            Advance();

            var total = 0;
            var failures = 0;
            for (var i = 0; i < BucketCount; i++)
            {
               total += _successes[i] + _failures[i];
               failures += _failures[i];
            }

            return (total, failures);
         }
      }

      /// <summary>
      /// Records the outcome of an operation into the window's current bucket.
      /// </summary>
      /// <param name="success"><c>true</c> when the operation succeeded.</param>
      public void Record(bool success)
      {
         Advance();

         if (success)
         {
            _successes[_currentBucketIndex]++;
         }
         else
         {
            _failures[_currentBucketIndex]++;
         }
      }

      /// <summary>
      /// Discards every recorded outcome.
      /// </summary>
      public void Clear()
      {
         Array.Clear(_successes, 0, BucketCount);
         Array.Clear(_failures, 0, BucketCount);
         _bucketStartTimestamp = Stopwatch.GetTimestamp();
         _currentBucketIndex = 0;
      }

      private void Advance()
      {
         var now = Stopwatch.GetTimestamp();
         // Integer division: a partial bucket elapsed counts as zero, so the current bucket keeps
         // collecting until a full bucket duration passes.
         var elapsedBuckets = (now - _bucketStartTimestamp) / _bucketDurationTicks;
         if (elapsedBuckets <= 0)
         {
            return;
         }

         if (elapsedBuckets >= BucketCount)
         {
            // The whole window has expired, every bucket is stale.
            Array.Clear(_successes, 0, BucketCount);
            Array.Clear(_failures, 0, BucketCount);
            _currentBucketIndex = 0;
            _bucketStartTimestamp = now;
            return;
         }

         // Each step moves to the next slot and zeroes it, because that slot still holds counts
         // from one full window ago. For example, with index 8 and three elapsed buckets, slots 9,
         // 0 and 1 are cleared and 1 becomes current.
         for (long step = 0; step < elapsedBuckets; step++)
         {
            _currentBucketIndex = (_currentBucketIndex + 1) % BucketCount;
            _successes[_currentBucketIndex] = 0;
            _failures[_currentBucketIndex] = 0;
         }

         // Moves the start forward by whole buckets rather than to now, keeping bucket boundaries
         // aligned so the leftover fraction still counts toward the next advance.
         _bucketStartTimestamp += elapsedBuckets * _bucketDurationTicks;
      }
   }

   private readonly CircuitBreakerMode _mode;
   private readonly TimeSpan _openDuration;
   private readonly double _failureRatio;
   private readonly int _minimumThroughput;
   private readonly RollingWindow _window;

   private readonly IGauge? _stateGauge;
   private readonly IGauge? _failureRatioGauge;
   private readonly ICounter? _decisionsCounter;
   private readonly ICounter? _transitionsCounter;
   private readonly ICounter? _shadowSuppressedCounter;
   private readonly IHistogram? _openEpisodeHistogram;
   private readonly IHistogram? _operationDurationHistogram;
   private readonly ICounter? _operationOutcomesCounter;
   private readonly ICounter? _operationErrorsCounter;

   /// <summary>
   /// Guards the state, timestamps, probe flag and the rolling window, which is not thread-safe on
   /// its own; metrics are written outside the lock so reporting never extends the critical
   /// section.
   /// </summary>
   private readonly object _lock = new();
   private CircuitState _state = CircuitState.Closed;
   private long _openedAtTimestamp;
   private long _episodeStartedAtTimestamp;
   /// <summary>
   /// True from the moment a half-open probe is admitted until its outcome is recorded; only that
   /// first outcome decides the next state.
   /// </summary>
   private bool _probeOutcomePending;

   /// <summary>
   /// Initializes a new instance of the <see cref="CircuitBreaker"/> class.
   /// </summary>
   /// <param name="options">The circuit breaker options.</param>
   public CircuitBreaker(CacheRedisConnectionOptions.CircuitBreakerOptions options)
      : this(options, null)
   {
   }

   /// <summary>
   /// Initializes a new instance of the <see cref="CircuitBreaker"/> class
   /// with the supplied options and metrics manager.
   /// </summary>
   public CircuitBreaker(CacheRedisConnectionOptions.CircuitBreakerOptions options, IMetricsManager? metricsManager)
   {
      ArgumentNullException.ThrowIfNull(options);

      if (options.OpenDurationMilliseconds <= 0)
      {
         throw new ArgumentOutOfRangeException(
            nameof(options),
            "OpenDurationMilliseconds must be greater than zero.");
      }

      if (options.SamplingDurationMilliseconds <= 0)
      {
         throw new ArgumentOutOfRangeException(
            nameof(options),
            "SamplingDurationMilliseconds must be greater than zero.");
      }

      // Zero is excluded so a single failure past the minimum throughput cannot open the circuit
      // with no failures at all; one means every sampled operation must fail.
      if (options.FailureRatio <= 0d || options.FailureRatio > 1d)
      {
         throw new ArgumentOutOfRangeException(
            nameof(options),
            "FailureRatio must be within (0, 1].");
      }

      if (options.MinimumThroughput <= 0)
      {
         throw new ArgumentOutOfRangeException(
            nameof(options),
            "MinimumThroughput must be greater than zero.");
      }

      _mode = options.Mode;
      _openDuration = TimeSpan.FromMilliseconds(options.OpenDurationMilliseconds);
      _failureRatio = options.FailureRatio;
      _minimumThroughput = options.MinimumThroughput;
      _window = new RollingWindow(TimeSpan.FromMilliseconds(options.SamplingDurationMilliseconds));

      _stateGauge = metricsManager?.GetMetric(CacheCircuitBreakerMetrics.StateGauge) as IGauge;
      _failureRatioGauge = metricsManager?.GetMetric(CacheCircuitBreakerMetrics.FailureRatioGauge) as IGauge;
      _decisionsCounter = metricsManager?.GetMetric(CacheCircuitBreakerMetrics.DecisionsCounter) as ICounter;
      _transitionsCounter = metricsManager?.GetMetric(CacheCircuitBreakerMetrics.TransitionsCounter) as ICounter;
      _shadowSuppressedCounter = metricsManager?.GetMetric(CacheCircuitBreakerMetrics.ShadowSuppressedCounter) as ICounter;
      _openEpisodeHistogram = metricsManager?.GetMetric(
            CacheCircuitBreakerMetrics.OpenEpisodeMillisecondsHistogram) as IHistogram;
      _operationDurationHistogram = metricsManager?.GetMetric(
            CacheCircuitBreakerMetrics.OperationDurationMillisecondsHistogram) as IHistogram;
      _operationOutcomesCounter = metricsManager?.GetMetric(CacheCircuitBreakerMetrics.OperationOutcomesCounter) as ICounter;
      _operationErrorsCounter = metricsManager?.GetMetric(CacheCircuitBreakerMetrics.OperationErrorsCounter) as ICounter;

      (metricsManager?.GetMetric(CacheCircuitBreakerMetrics.ModeGauge) as IGauge)
       ?.Set((int)_mode);

      // Zero is the closed state, matching the initial value of the state field.
      _stateGauge?.Set(0d);
   }

   /// <summary>
   /// Initializes a new instance of the <see cref="CircuitBreaker"/> class with
   /// the previous simple parameterization. Consecutive failures past
   /// <paramref name="failureThreshold"/> trip the breaker; once
   /// <paramref name="openDuration"/> elapses a single probe is admitted and its
   /// outcome decides whether to close or re-open.
   /// </summary>
   public CircuitBreaker(int failureThreshold, TimeSpan openDuration)
      : this(MapLegacyOptions(failureThreshold, openDuration), null)
   {
   }

   /// <summary>
   /// Gets the current state of the circuit breaker.
   /// </summary>
   public CircuitState State
   {
      get
      {
         lock (_lock)
         {
            return _state;
         }
      }
   }

   /// <summary>
   /// Gets the number of failed operations recorded within the current sampling window.
   /// </summary>
   /// <remarks>
   /// Decisions are made by <see cref="ShouldAttempt"/> from the rolling failure ratio;
   /// this value exists for observability.
   /// </remarks>
   public int FailureCount
   {
      get
      {
         lock (_lock)
         {
            return _window.Totals.Failures;
         }
      }
   }

   /// <summary>
   /// Gets the operating mode this instance was configured with.
   /// </summary>
   public CircuitBreakerMode Mode => _mode;

   /// <summary>
   /// Determines whether an operation guarded by a dependency should be
   /// attempted.
   /// </summary>
   /// <remarks>
   /// Returns unconditionally <c>true</c> in <see cref="CircuitBreakerMode.Disabled"/>.
   /// In <see cref="CircuitBreakerMode.Observe"/> the circuit state and the rolling
   /// failure ratio are still maintained and an open circuit is still reported
   /// through metrics, but an attempt is never denied. After
   /// <see cref="CacheRedisConnectionOptions.CircuitBreakerOptions.OpenDurationMilliseconds"/> elapses from being
   /// opened, the circuit moves to <see cref="CircuitState.HalfOpen"/> and exactly
   /// one probe is let through; its outcome (reported through
   /// <see cref="RecordSuccess"/> or <see cref="RecordFailure"/>) decides whether to
   /// close again or wait another open duration.
   /// </remarks>
   public bool ShouldAttempt()
   {
      if (_mode == CircuitBreakerMode.Disabled)
      {
         return true;
      }

      bool wouldBlock;
      var probeAdmittedPastDeadline = false;

      lock (_lock)
      {
         switch (_state)
         {
            case CircuitState.Closed:
               wouldBlock = false;
               break;

            case CircuitState.Open:
               // The move to half-open happens lazily on the next attempt, not on a timer, so an
               // idle circuit stays reported as open until something asks.
               if (Stopwatch.GetElapsedTime(_openedAtTimestamp) >= _openDuration)
               {
                  _state = CircuitState.HalfOpen;
                  _probeOutcomePending = true;
                  probeAdmittedPastDeadline = true;
                  wouldBlock = false;
               }
               else
               {
                  wouldBlock = true;
               }

               break;

            // Half-open with a probe outstanding blocks everyone else, so exactly one operation
            // tests the dependency.
            default:
               // A probe is already outstanding.
               wouldBlock = true;
               break;
         }
      }

      if (probeAdmittedPastDeadline)
      {
         // Reported after releasing the lock; the state may already have moved on by the time the
         // gauge is set, so the gauge reflects the transition, not necessarily the present state.
         RecordTransition(
            CacheCircuitBreakerMetrics.TransitionOpenToHalfOpen,
            CircuitState.HalfOpen,
            episodeDuration: null);
      }

      if (!wouldBlock)
      {
         _decisionsCounter?.Increase(1d, CacheCircuitBreakerMetrics.DecisionAllowed);
         return true;
      }

      if (_mode == CircuitBreakerMode.Enforce)
      {
         _decisionsCounter?.Increase(1d, CacheCircuitBreakerMetrics.DecisionBlocked);
         return false;
      }

      // Observe mode: the call proceeds anyway and is only counted as one an enforcing breaker
      // would have refused.
      _decisionsCounter?.Increase(1d, CacheCircuitBreakerMetrics.DecisionWouldBlock);
      return true;
   }

   /// <summary>
   /// Records a successful operation. Adds it to the rolling window while the circuit
   /// is closed and closes the circuit on a successful probe.
   /// </summary>
   public void RecordSuccess()
   {
      if (_mode == CircuitBreakerMode.Disabled)
      {
         return;
      }

      var closedAfterProbe = false;
      TimeSpan? episodeDuration = null;
      var suppressed = false;
      double ratio;

      lock (_lock)
      {
         switch (_state)
         {
            case CircuitState.Closed:
               _window.Record(success: true);
               break;

            case CircuitState.HalfOpen when _probeOutcomePending:
               _probeOutcomePending = false;
               _state = CircuitState.Closed;
               // The window is cleared on close so failures gathered before the episode cannot
               // immediately reopen the circuit.
               _window.Clear();
               closedAfterProbe = true;
               // Measured from the first open of the episode, so repeated half-open to open cycles
               // count as one episode.
               episodeDuration = Stopwatch.GetElapsedTime(_episodeStartedAtTimestamp);
               break;

            // Outcomes arriving while open or after the probe already resolved are not fed into
            // the window, keeping observe mode's window identical to what an enforcing breaker
            // would record.
            default:
               // A success observed while blocked is evidence an enforcing
               // breaker would never have gathered.
               suppressed = true;
               break;
         }

         ratio = CurrentRatio();
      }

      if (closedAfterProbe)
      {
         RecordTransition(
            CacheCircuitBreakerMetrics.TransitionHalfOpenToClosed,
            CircuitState.Closed,
            episodeDuration);
      }

      if (suppressed)
      {
         _shadowSuppressedCounter?.Increase(1d, CacheCircuitBreakerMetrics.SuppressedSuccess);
      }

      _failureRatioGauge?.Set(ratio);
   }

   /// <summary>
   /// Records a failed operation. Opens the circuit once a sampled ratio past
   /// the threshold is reached while closed, or immediately on a failed probe
   /// while half-open.
   /// </summary>
   public void RecordFailure()
   {
      if (_mode == CircuitBreakerMode.Disabled)
      {
         return;
      }

      var opened = false;
      string? transitionName = null;
      var suppressed = false;
      double ratio;

      lock (_lock)
      {
         switch (_state)
         {
            case CircuitState.Closed:
            {
               _window.Record(success: false);
               var (total, failures) = _window.Totals;
               // Both conditions are needed: with a minimum throughput of 5 and ratio 0.5, four
               // failures out of four do not trip, but three failures out of five do.
               if (total >= _minimumThroughput && (double)failures / total >= _failureRatio)
               {
                  _state = CircuitState.Open;
                  _openedAtTimestamp = Stopwatch.GetTimestamp();
                  // Only a closed to open transition starts a new episode; a failed probe reopens
                  // without resetting this timestamp.
                  _episodeStartedAtTimestamp = _openedAtTimestamp;
                  opened = true;
                  transitionName = CacheCircuitBreakerMetrics.TransitionClosedToOpen;
               }

               break;
            }

            case CircuitState.HalfOpen when _probeOutcomePending:
               _probeOutcomePending = false;
               _state = CircuitState.Open;
               // The open duration restarts from the failed probe, giving the dependency another
               // full wait before the next probe.
               _openedAtTimestamp = Stopwatch.GetTimestamp();
               opened = true;
               transitionName = CacheCircuitBreakerMetrics.TransitionHalfOpenToOpen;
               break;

            default:
               // A failure observed while blocked is evidence an enforcing
               // breaker would never have gathered.
               suppressed = true;
               break;
         }

         ratio = CurrentRatio();
      }

      if (opened)
      {
         RecordTransition(transitionName!, CircuitState.Open, episodeDuration: null);
      }

      if (suppressed)
      {
         _shadowSuppressedCounter?.Increase(1d, CacheCircuitBreakerMetrics.SuppressedFailure);
      }

      _failureRatioGauge?.Set(ratio);
   }

   /// <summary>
   /// Resets the circuit breaker to its initial closed state, discarding every recorded outcome.
   /// </summary>
   public void Reset()
   {
      lock (_lock)
      {
         _state = CircuitState.Closed;
         _window.Clear();
         _openedAtTimestamp = 0L;
         _episodeStartedAtTimestamp = 0L;
         _probeOutcomePending = false;
      }

      _stateGauge?.Set(0d);
      _failureRatioGauge?.Set(0d);
   }

   /// <summary>
   /// Records the latency and outcome of a single cache operation. Called once per
   /// logical operation rather than once per Redis attempt.
   /// </summary>
   internal void RecordCacheOperation(string outcome, double elapsedMilliseconds)
   {
      // The outcome is both the histogram and counter label value, so it should be one of the
      // outcome constants to keep label cardinality bounded.
      _operationDurationHistogram?.Observe(elapsedMilliseconds, outcome);
      _operationOutcomesCounter?.Increase(1d, outcome);
   }

   /// <summary>
   /// Records the coarse cause of a failed cache operation.
   /// </summary>
   internal void RecordCacheError(string errorKind)
   {
      _operationErrorsCounter?.Increase(1d, errorKind);
   }

   private static CacheRedisConnectionOptions.CircuitBreakerOptions MapLegacyOptions(
      int failureThreshold,
      TimeSpan openDuration)
   {
      if (failureThreshold <= 0)
      {
         throw new ArgumentOutOfRangeException(nameof(failureThreshold), "Must be greater than zero");
      }

      if (openDuration <= TimeSpan.Zero)
      {
         throw new ArgumentOutOfRangeException(nameof(openDuration), "Must be greater than zero");
      }

      // Fractional milliseconds are truncated; an open duration under one millisecond becomes zero
      // and is then rejected by the main constructor.
      var openMilliseconds = (long)openDuration.TotalMilliseconds;

      // The positional arguments are overridden by the initializer below except where not set;
      // Mode, open duration, ratio, throughput and sampling duration all come from the legacy
      // parameters.
      return new CacheRedisConnectionOptions.CircuitBreakerOptions(5, 30000L, 250, 50)
      {
         // Observe mirrors the old behaviour, which counted failures and tripped on
         // them but performed no further check before an attempt.
         Mode = CircuitBreakerMode.Observe,
         OpenDurationMilliseconds = openMilliseconds,

         // A ratio of one requires every sampled operation to have failed, so
         // threshold-many consecutive failures open the circuit.
         FailureRatio = 1d,
         MinimumThroughput = failureThreshold,

         // A window at least as long as the open duration keeps threshold-many
         // consecutive failures within one open duration from aging out first.
         SamplingDurationMilliseconds = (int)(Math.Max(openMilliseconds, 1000L)),
      };
   }

   private double CurrentRatio()
   {
      var (total, failures) = _window.Totals;
      // An empty window reports zero rather than dividing by zero.
      return total == 0 ? 0d : (double)failures / total;
   }

   private void RecordTransition(
      string transitionName,
      CircuitState newState,
      TimeSpan? episodeDuration)
   {
      _transitionsCounter?.Increase(1d, transitionName);
      _stateGauge?.Set((int)newState);

      if (episodeDuration is not null)
      {
         _openEpisodeHistogram?.Observe(episodeDuration.Value.TotalMilliseconds);
      }
   }
}
