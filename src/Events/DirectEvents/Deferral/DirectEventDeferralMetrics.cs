namespace Weltetor.Wildcat.Shared.Events.DirectEvents.Deferral;

/// <summary>
/// Meter and metric names emitted by the direct-event deferral subsystem. Kept in Shared so singletons
/// (publishers and background services, which live outside any request scope) can reference them the
/// same way scoped consumers do.
/// </summary>
public static class DirectEventDeferralMetrics
{
    /// <summary>
    /// Counter and gauge names use snake_case; renaming any of them breaks dashboards and alerts
    /// built on the old name.
    /// </summary>
    public const string QueueDepthGauge      = "direct_event_deferred_queue_depth";
    public const string DeferredBatchesCounter = "direct_event_deferred_batches";
    public const string FallbacksCounter     = "direct_event_deferral_fallbacks";
    public const string LagMillisecondsCounter = "direct_event_deferred_lag_ms";

    /// <summary>
    /// Fallbacks are labelled with ReasonLabel and one of the two reason values below, so both
    /// halves must stay in sync with whatever queries them.
    /// </summary>
    public const string ReasonLabel          = "reason";
    public const string ReasonCaptureFailed  = "capture_failed";
    public const string ReasonQueueRejected  = "queue_rejected";
}
