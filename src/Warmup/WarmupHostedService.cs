/*
 * Runs the registered warmup steps in order on a thread-pool task that StartAsync only schedules,
 * and records each step's result and the run's final status in the shared WarmupState that
 * readiness and metrics read. Each step gets its own DI scope and child activity, and is cut short
 * by a token linked to both host shutdown and the overall timeout. Once that token fires, steps
 * not yet begun are recorded as not reached. StopAsync cancels the run and waits for it, but only
 * as long as the host's stop token allows.
 */
using System.Diagnostics;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Telemetry;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Weltetor.Wildcat.Shared.Warmup;

/// <summary>
/// Runs the host's <see cref="IWarmupStep"/>s once at startup, bounded by
/// <see cref="WarmupOptions.Timeout"/> overall, and records what happened in
/// <see cref="WarmupState"/> for <see cref="WarmupReadinessHealthCheck"/> and /ready.
///
/// Steps run one after another, each in a fresh DI scope.
///
/// Deliberately not a BackgroundService: StartAsync returns once the steps have been scheduled, so
/// a hung step cannot keep the host from reaching Kestrel. A step that ignores cancellation and
/// overruns is abandoned when the timeout fires; its Task is still observed, so an exception it
/// throws later does not end up as an unobserved task exception.
/// </summary>
public sealed class WarmupHostedService : IHostedService, IDisposable
{
    public const string ActivityName = "warmup";

    private readonly WarmupOptions _options;
    private readonly WarmupState _state;
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly IReadOnlyList<IWarmupStep> _steps;
    private readonly TimeProvider _timeProvider;
    private readonly Serilog.ILogger _logger;
    /// <summary>
    /// Cancelled only by StopAsync; comparing it with the linked run token is how a host stop is
    /// told apart from the warmup timeout.
    /// </summary>
    private readonly CancellationTokenSource _stopping = new();
    /// <summary>
    /// Stays null until the first StartAsync, so a second StartAsync does nothing and StopAsync
    /// before start returns at once.
    /// </summary>
    private Task? _execution;

    public WarmupHostedService(
        WarmupOptions options,
        WarmupState state,
        IServiceScopeFactory scopeFactory,
        IEnumerable<IWarmupStep> steps,
        TimeProvider timeProvider,
        Serilog.ILogger logger)
    {
        _options = options ?? throw new ArgumentNullException(nameof(options));
        _state = state ?? throw new ArgumentNullException(nameof(state));
        _scopeFactory = scopeFactory ?? throw new ArgumentNullException(nameof(scopeFactory));
        // The steps are copied once so the count that is logged, the list capacity and the loop
        // all see the same sequence; a null sequence means no steps.
        _steps = (steps ?? Enumerable.Empty<IWarmupStep>()).ToArray();
        _timeProvider = timeProvider ?? TimeProvider.System;
        _logger = (logger ?? Serilog.Log.Logger).ForContext<WarmupHostedService>();
        // The gauges are registered here, before warmup runs, and they read _state only when a
        // listener collects them.
        WarmupMetrics.Publish(_state, WildcatTelemetry.Meter);
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        if (_execution is not null)
            return Task.CompletedTask;

        // CancellationToken.None lets the run be scheduled even if the startup token is already
        // cancelled, and Task.Run keeps synchronous work in the steps off the StartAsync caller.
        _execution = Task.Run(() => RunAsync(_stopping.Token), CancellationToken.None);
        return Task.CompletedTask;
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        if (_execution is null)
            return;

        // Cancelling first lets a step still running see the cancellation through the linked token
        // and be recorded as Cancelled rather than TimedOut.
        await _stopping.CancelAsync().ConfigureAwait(false);
        try
        {
            // If the host's stop token fires first, the resulting OperationCanceledException is
            // swallowed, so shutdown continues while warmup may still be unwinding.
            await _execution.WaitAsync(cancellationToken).ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
        }
    }

    public void Dispose()
    {
        _stopping.Dispose();
    }

    private async Task RunAsync(CancellationToken stoppingToken)
    {
        try
        {
            await RunStepsAsync(stoppingToken).ConfigureAwait(false);
        }
        catch (Exception error)
        {
            _logger.Error(error, "Warmup failed unexpectedly");
            // The state is moved to Faulted only if it is still Running, so a final status that
            // MarkFinished already set is not overwritten.
            if (_state.Status == WarmupStatus.Running)
                _state.MarkFinished(WarmupStatus.Faulted);
        }
    }

    private async Task RunStepsAsync(CancellationToken stoppingToken)
    {
        // A zero or negative configured timeout falls back to the default. For example, Timeout =
        // 0 runs with the 20 second default.
        var timeout = _options.Timeout > TimeSpan.Zero ? _options.Timeout : WarmupOptions.DefaultTimeout;
        var started = _timeProvider.GetTimestamp();
        // Readiness reads Running from here on, and the elapsed time taken just above covers every
        // step.
        _state.MarkRunning();
        _logger.Information("Warmup started: {WarmupStepCount} step(s), timeout {WarmupTimeout}", _steps.Count, timeout);

        var results = new List<WarmupStepResult>(_steps.Count);
        WarmupStatus status;
        using (var root = WildcatTelemetry.StartRootActivity(ActivityName, ActivityName))
        using (var warmupTimeout = new CancellationTokenSource(timeout, _timeProvider))
        using (var runToken = CancellationTokenSource.CreateLinkedTokenSource(stoppingToken, warmupTimeout.Token))
        {
            var faulted = false;
            var timedOut = false;
            var cancelled = false;

            foreach (var step in _steps)
            {
                WarmupStepResult result;
                // Once either source has cancelled, each remaining step is recorded as NotReached
                // with zero duration, and the cause is charged to stop or timeout. For example, if
                // the timeout fires during step 2 of 4, steps 3 and 4 are NotReached and timedOut
                // is set.
                if (runToken.IsCancellationRequested)
                {
                    result = new WarmupStepResult(step.Name, WarmupStepOutcome.NotReached, TimeSpan.Zero);
                    cancelled |= stoppingToken.IsCancellationRequested;
                    timedOut |= !stoppingToken.IsCancellationRequested;
                }
                else
                {
                    result = await RunStepAsync(step, timeout, runToken.Token, stoppingToken).ConfigureAwait(false);
                }

                results.Add(result);
                // Recording after each step lets readiness and the step gauge show progress while
                // warmup is still running.
                _state.RecordStep(result);

                faulted |= result.Outcome == WarmupStepOutcome.Faulted;
                timedOut |= result.Outcome == WarmupStepOutcome.TimedOut;
                cancelled |= result.Outcome == WarmupStepOutcome.Cancelled;
            }

            // Precedence is cancelled, then timed out, then faulted. A run where one step faulted
            // and a later step timed out ends as TimedOut.
            status = cancelled ? WarmupStatus.Cancelled
                : timedOut ? WarmupStatus.TimedOut
                : faulted ? WarmupStatus.Faulted
                : WarmupStatus.Completed;

            root.Activity?.SetTag("weltetor.warmup.status", status.ToString());
            if (status != WarmupStatus.Completed)
                root.Activity?.SetStatus(ActivityStatusCode.Error, $"Warmup {status}");
        }

        var elapsedMs = _timeProvider.GetElapsedTime(started).TotalMilliseconds;
        _logger.Write(
            status == WarmupStatus.Completed ? Serilog.Events.LogEventLevel.Information : Serilog.Events.LogEventLevel.Warning,
            "Warmup finished: {WarmupStatus} in {WarmupDurationMs} ms ({WarmupSteps})",
            status, (long)elapsedMs, string.Join(", ", results));
        // This is set last, after logging, so readiness reports Running until the summary has been
        // written; steps abandoned after the timeout may still be executing.
        _state.MarkFinished(status);
    }

    /// <summary>
    /// Runs one step in its own DI scope until it finishes or <paramref name="runToken"/> is
    /// cancelled. A step that ignores cancellation is abandoned rather than having its scope
    /// disposed mid-use; its Task is then awaited (and its scope disposed) when it finishes.
    /// </summary>
    private async Task<WarmupStepResult> RunStepAsync(IWarmupStep step, TimeSpan timeout, CancellationToken runToken, CancellationToken stoppingToken)
    {
        var name = step.Name;
        // A disabled step gets no scope, no activity and a zero duration.
        if (!_options.IsStepEnabled(name))
            return new WarmupStepResult(name, WarmupStepOutcome.Disabled, TimeSpan.Zero);

        var begun = _timeProvider.GetTimestamp();
        using var activity = WildcatTelemetry.Source.StartActivity($"warmup {name}", ActivityKind.Internal);
        activity?.SetTag("weltetor.warmup.step", name);

        var scope = _scopeFactory.CreateAsyncScope();
        Task? run = null;
        Exception? failure = null;
        WarmupStepOutcome outcome;
        try
        {
            // Task.Run lets WaitAsync observe cancellation even when a step blocks synchronously
            // before its first await, and it guarantees run is non-null once this line completes.
            run = Task.Run(() => step.RunAsync(scope.ServiceProvider, runToken), CancellationToken.None);
            // WaitAsync throws when runToken fires even if the step keeps running, which is how a
            // step that ignores cancellation is abandoned.
            await run.WaitAsync(runToken).ConfigureAwait(false);
            outcome = WarmupStepOutcome.Completed;
        }
        catch (OperationCanceledException) when (runToken.IsCancellationRequested)
        {
            // The filter counts only cancellations caused by the run token; an
            // OperationCanceledException the step throws for another reason falls through to
            // Faulted. When both tokens are set, host stop wins over timeout.
            outcome = stoppingToken.IsCancellationRequested ? WarmupStepOutcome.Cancelled : WarmupStepOutcome.TimedOut;
        }
        catch (Exception error)
        {
            outcome = WarmupStepOutcome.Faulted;
            failure = error;
        }
        finally
        {
            // The scope is disposed once the step's work actually stops, even if the step outlived
            // the timeout; an abandoned step still gets to finish using its scoped services.
            if (run is not null && !run.IsCompleted)
                _ = DisposeScopeWhenFinishedAsync(run, scope, name);
            else
                await DisposeScopeAsync(scope, name).ConfigureAwait(false);
        }

        // For an abandoned step this is the time until it was given up on, not until it actually
        // stops.
        var elapsed = _timeProvider.GetElapsedTime(begun);
        var elapsedMs = (long)elapsed.TotalMilliseconds;
        activity?.SetTag("weltetor.warmup.outcome", outcome.ToString());
        switch (outcome)
        {
            case WarmupStepOutcome.Faulted:
                // failure is always set here, because only the general catch assigns both Faulted
                // and failure.
                activity?.SetStatus(ActivityStatusCode.Error, failure!.Message);
                activity?.AddException(failure!);
                _logger.Warning(failure, "Warmup step {WarmupStep} faulted after {WarmupStepDurationMs} ms", name, elapsedMs);
                break;
            case WarmupStepOutcome.TimedOut:
                activity?.SetStatus(ActivityStatusCode.Error, "Warmup timeout expired");
                _logger.Warning("Warmup step {WarmupStep} was still running after {WarmupStepDurationMs} ms when the {WarmupTimeout} warmup timeout expired", name, elapsedMs, timeout);
                break;
            case WarmupStepOutcome.Cancelled:
                _logger.Information("Warmup step {WarmupStep} cancelled after {WarmupStepDurationMs} ms because the host is stopping", name, elapsedMs);
                break;
        }

        // Only a faulted step carries a message.
        return new WarmupStepResult(name, outcome, elapsed, failure?.Message);
    }

    private async Task DisposeScopeWhenFinishedAsync(Task run, AsyncServiceScope scope, string name)
    {
        try
        {
            // Awaiting observes any exception so it never becomes unobserved; the step's outcome
            // was already recorded, so the exception is discarded.
            await run.ConfigureAwait(false);
        }
        catch (Exception)
        {
        }
        await DisposeScopeAsync(scope, name).ConfigureAwait(false);
    }

    private async Task DisposeScopeAsync(AsyncServiceScope scope, string name)
    {
        try
        {
            // A disposal error is logged and not rethrown, so it cannot change the step's recorded
            // outcome or break the warmup loop.
            await scope.DisposeAsync().ConfigureAwait(false);
        }
        catch (Exception error)
        {
            _logger.Warning(error, "Disposing the DI scope of warmup step {WarmupStep} failed", name);
        }
    }
}
