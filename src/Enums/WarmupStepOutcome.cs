namespace Weltetor.Wildcat.Shared.Enums;

/// <summary>
/// Outcome of a single <see cref="Weltetor.Wildcat.Shared.Warmup.Steps.WarmupStep"/>
/// execution. One value per step kind — severity is <b>not</b> encoded here
/// because the same kind of outcome can be fatal or best-effort depending on
/// the step instance (e.g. <c>BusConnect</c> is a hard blocker for every
/// service EXCEPT <c>PushDataUpdatesService</c>, where the subscription is an
/// optimization and failure degrades to <see cref="Skipped"/> rather than
/// <see cref="Faulted"/>). The step class carries that severity knowledge.
///
/// Distinct from <see cref="WarmupStatus"/> — that ladder describes the whole
/// warmup run, this one describes a single step inside the run.
/// </summary>
public enum WarmupStepOutcome
{
    /// <summary>Step ran and succeeded. The only valid "good" outcome.</summary>
    Completed = 0,

    /// <summary>Step ran and threw without per-step retry being appropriate (e.g. <b>unknown-outcome COMMIT</b> — the DB might have committed before the connection died, so retrying could double-apply writes; the operator should investigate before destructive recovery). Faults the entire run.</summary>
    Faulted = 1,

    /// <summary>Step exceeded its per-step <c>TimeoutMs</c> via CTS linking. When the step opted into <c>MaxRetries &gt; 0</c> this outcome only fires after every retry attempt has also timed out — the per-attempt timeoutCts is a child of the global runner so SIGTERM still preempts retries. Severity is also step-specific — timeout on a fatal step kills the run; timeout on a best-effort step (e.g. an empty-but-valid query) lands in skip-or-fault handling. Per-step <c>TimeoutMs</c> overrides the global <c>Warmup:TimeoutSeconds</c>.</summary>
    TimedOut = 2,

    /// <summary>Step skipped without attempting work - <c>Warmup:Enabled=false</c> globally, per-step <c>Enabled=false</c> override, or the underlying infra resource (e.g. RabbitMQ <c>bus</c>) is null because nothing in the consumer set opted in. Represents "this step doesn't apply to this service config" - distinct from <see cref="Faulted"/> which means the step ran and broke.</summary>
    Disabled = 3,

    /// <summary>Step was unreachable in the sequence (earlier fatal step faulted or timed out; the runner short-circuited). Always rendered as "skipped" on the startupz body - the probative story is the fatal failure up-stream.</summary>
    NotReached = 4,

    /// <summary>Step was in-flight when the runner's global cancellation fired (SIGTERM). The habit-level try/catch in <c>WarmupStep.ExecuteAsync</c> converts <c>OperationCanceledException</c> into this outcome so the step record in Mongo carries an honest "stopped mid-execution" signal - downstream reports / dashboards can distinguish a deploy-time cancel from a genuinely broken step. Open-ended steps that don't poll <c>CancellationToken</c> may not reach this classification if the host kills them before the throw lands.</summary>
    Cancelled = 5
}
