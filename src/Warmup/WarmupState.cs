using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Warmup;

/// <summary>
/// Tracks the warmup pipeline lifecycle. <see cref="Completion"/> is the
/// readiness gate: it completes exactly once - when every pipeline member has
/// finished, or when warmup times out - so nothing needs to poll a status.
/// </summary>
/// <remarks>
/// Written by the hosted service, read by the health checks and any callers
/// waiting on readiness.
/// </remarks>
public sealed class WarmupState
{
    private readonly TimeProvider _timeProvider;
    private readonly object _gate = new();
    private readonly List<WarmupStepResult> _steps = new();

    // RunContinuationsAsynchronously: readiness waiters must not run inline on
    // the warmup task - that would hold the lock and serialize the pipeline.
    private readonly TaskCompletionSource<WarmupStatus> _completion = new(TaskCreationOptions.RunContinuationsAsynchronously);

    private WarmupStatus _status;
    private DateTimeOffset? _startedAt;
    private DateTimeOffset? _finishedAt;

    /// <summary>
    /// Only NotStarted or Disabled are accepted here; every other status is reached through
    /// MarkRunning or MarkFinished, so a state can never begin as already finished.
    /// </summary>
    public WarmupState(WarmupStatus initialStatus, TimeProvider? timeProvider = null)
    {
        if (initialStatus is not (WarmupStatus.NotStarted or WarmupStatus.Disabled))
        {
            throw new ArgumentOutOfRangeException(nameof(initialStatus), initialStatus,
                "Warmup state starts as either NotStarted or Disabled.");
        }

        _status = initialStatus;
        _timeProvider = timeProvider ?? TimeProvider.System;

        // A disabled pipeline is trivially ready.
        if (initialStatus == WarmupStatus.Disabled)
        {
            // Completion is already done at construction, so readiness waiters return at once and
            // MarkRunning, which requires NotStarted, throws for this state.
            _completion.TrySetResult(WarmupStatus.Disabled);
        }
    }

    public WarmupStatus Status
    {
        get { lock (_gate) { return _status; } }
    }

    public DateTimeOffset? StartedAt
    {
        get { lock (_gate) { return _startedAt; } }
    }

    public DateTimeOffset? FinishedAt
    {
        get { lock (_gate) { return _finishedAt; } }
    }

    public IReadOnlyList<WarmupStepResult> Steps
    {
        // Returns a copy taken under the lock, so callers can enumerate it while steps are still
        // being recorded.
        get { lock (_gate) { return _steps.ToArray(); } }
    }

    /// <summary>
    /// Completes with the terminal status once warmup finishes (any outcome,
    /// including timeout).
    /// </summary>
    public Task<WarmupStatus> Completion => _completion.Task;

    /// <summary>
    /// Allowed only once, from NotStarted; a second call, or a call on a disabled state, throws.
    /// </summary>
    public void MarkRunning()
    {
        lock (_gate)
        {
            if (_status != WarmupStatus.NotStarted)
            {
                throw new InvalidOperationException($"Warmup cannot start from status {_status}.");
            }

            _status = WarmupStatus.Running;
            _startedAt = _timeProvider.GetUtcNow();
        }
    }

    /// <summary>
    /// Steps are kept in the order they are recorded, and duplicates are kept as well.
    /// </summary>
    public void RecordStep(WarmupStepResult result)
    {
        if (result == null)
        {
            throw new ArgumentNullException(nameof(result));
        }

        lock (_gate)
        {
            _steps.Add(result);
        }
    }

    /// <summary>
    /// Accepts only terminal statuses and only from Running, so the gate cannot be opened before
    /// warmup starts.
    /// </summary>
    public void MarkFinished(WarmupStatus status)
    {
        if (status is not (WarmupStatus.Completed or WarmupStatus.TimedOut or WarmupStatus.Faulted or WarmupStatus.Cancelled))
        {
            throw new ArgumentOutOfRangeException(nameof(status), status, "Not a final warmup status.");
        }

        lock (_gate)
        {
            if (_status != WarmupStatus.Running)
            {
                // A second finish throws, which keeps the first terminal status and FinishedAt
                // unchanged.
                throw new InvalidOperationException($"Warmup cannot finish from status {_status}.");
            }

            _status = status;
            _finishedAt = _timeProvider.GetUtcNow();
        }

        // Open the gate: everything awaiting readiness wakes here.
        _completion.TrySetResult(status);
    }
}
