/*
 * Drains the deferred direct event queue in the background and dispatches each batch after its
 * originating request has finished. For each batch, the worker creates a child of the root Autofac
 * scope, seeds it with the captured HTTP context and correlation context, and restores any
 * captured ambient contexts. It then dispatches each event in order with its own error handling
 * and sends the queued messages at the end. ExecuteAsync opens the queue to writers when it
 * starts. StopAsync closes the queue, completes the writer so the read loop can end, and reports
 * batches left undispatched.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Weltetor.Wildcat.Shared.Authentication.HttpContexts;
using Weltetor.Wildcat.Shared.MessageQueue;
using Weltetor.Wildcat.Shared.Metrics;
using Weltetor.Wildcat.Shared.Metrics.Counters;
using Weltetor.Wildcat.Shared.Metrics.Gauges;
using Weltetor.Wildcat.Shared.Services.Permissions;
using Autofac;
using CorrelationId;
using CorrelationId.Abstractions;
using Microsoft.Extensions.Hosting;
using Serilog;
using Serilog.Context;
using Serilog.Events;

namespace Weltetor.Wildcat.Shared.Events.DirectEvents.Deferral;

/// <summary>
///     Background worker that drains <see cref="DeferredDirectEventQueue" /> and dispatches the event batches after the
///     originating request scope has completed.
/// </summary>
public class DeferredDirectEventDispatchWorker : BackgroundService
{
    private readonly DeferredDirectEventQueue _queue;
    private readonly ILifetimeScope _rootScope;
    private readonly ILogger _logger;
    private readonly bool _willLogVerbose;
    /// <summary>
    /// Null when no metrics manager is given or the named metric is not of this kind; every use is
    /// null-conditional, so metrics are optional.
    /// </summary>
    private readonly IGauge? _queueDepthGauge;
    private readonly ICounter? _lagTimeCounter;

    public DeferredDirectEventDispatchWorker(
        DeferredDirectEventQueue queue,
        ILifetimeScope rootScope,
        IMetricsManager? metricsManager,
        ILogger logger)
    {
        _queue = queue;
        _rootScope = rootScope;
        _logger = logger;
        _willLogVerbose = logger.IsEnabled(LogEventLevel.Verbose);
        _queueDepthGauge = metricsManager?.GetMetric("direct_event_deferred_queue_depth") as IGauge;
        _lagTimeCounter = metricsManager?.GetMetric("direct_event_deferred_lag_ms") as ICounter;
    }

    /// <summary>
    /// The order matters. Acceptance is switched off first so new batches fall back to inline
    /// dispatch. Completing the writer then lets WaitToReadAsync return false once the channel is
    /// empty. base.StopAsync signals the stopping token and waits for ExecuteAsync, but only until
    /// the host's shutdown token fires.
    /// </summary>
    public override async Task StopAsync(CancellationToken cancellationToken)
    {
        _queue.SetAccepting(false);

        _queue.CompleteWriter();

        await base.StopAsync(cancellationToken);

        // Non-zero only when base.StopAsync returned before the read loop drained the channel,
        // that is, when the shutdown token fired first.
        var remaining = _queue.Depth;

        if (remaining > 0)
        {
            _logger.Error("Shutdown reached before {RemainingBatchCount} deferred direct event batches were dispatched",
                remaining);
        }
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // Batches are accepted only once this loop is running, so events raised before startup are
        // dispatched inline rather than stranded.
        _queue.SetAccepting(true);

        _logger.Information("Deferred direct event dispatch worker started");

        // WaitToReadAsync gets CancellationToken.None, so cancelling stoppingToken does not end
        // this loop; it ends only after the writer is completed and every buffered batch has been
        // read.
        while (await _queue.Reader.WaitToReadAsync(CancellationToken.None))
        {
            // Drains everything currently buffered before waiting again; the gauge is set after
            // each read, so it counts the batches still waiting behind the current one.
            while (_queue.Reader.TryRead(out var batch))
            {
                _queueDepthGauge?.Set(_queue.Depth);

                await ProcessBatchAsync(batch);
            }
        }

        _queue.SetAccepting(false);

        _logger.Information("Deferred direct event dispatch worker stopped");
    }

    /// <summary>
    /// Never throws, which keeps one bad batch from ending the worker loop. A failing event is
    /// logged and skipped so later events still run. Failures in scope creation, context restore,
    /// dispatcher resolution or message sending are logged by the outer catch.
    /// </summary>
    private async Task ProcessBatchAsync(DeferredDirectEventBatch batch)
    {
        try
        {
            // The lag counter is a running total: a batch read 250 ms after it was enqueued adds
            // 250.
            _lagTimeCounter?.Increase((DateTime.UtcNow - batch.EnqueuedAtUtc).TotalMilliseconds);

            // Pushed onto Serilog's LogContext until the method exits, so enriched log entries
            // from this batch, including those written by handlers, share one random id.
            using var batchIdScope =
                LogContext.PushProperty("DeferredDirectEventBatchId", Guid.NewGuid());

            // Disposed asynchronously when the method exits, releasing everything resolved for
            // this batch.
            await using var scope = CreateBatchScope(batch);

            // Runs before any event is dispatched, so handlers observe the restored ambient state.
            await RestoreCapturedContextsAsync(scope, batch);

            var dispatcher = scope.Resolve<IDirectEventDispatcher>();

            foreach (var directEvent in batch.DirectEvents)
            {
                try
                {
                    var perEventStopwatch = Stopwatch.StartNew();

                    // Not cut short by host shutdown, since no token reaches the dispatch.
                    await dispatcher.DispatchAsync(directEvent, CancellationToken.None);

                    perEventStopwatch.Stop();

                    if (_willLogVerbose)
                    {
                        _logger.Verbose("Dispatched deferred direct event {DirectEvent} in {TotalMilliseconds} ms",
                            directEvent.GetType().FullName, perEventStopwatch.Elapsed.TotalMilliseconds);
                    }
                }
                catch (Exception exception)
                {
                    _logger.Error(exception, "Error when dispatching deferred direct event {DirectEvent}",
                        directEvent.GetType().FullName);
                }
            }

            // Messages queued by the dispatched handlers are sent at the end of the batch.
            var messageBox = scope.Resolve<IMessageBox>();

            // Sent once, after every event has been tried, so messages from handlers that
            // succeeded are still sent even if other events in the batch failed.
            if (messageBox.Any)
            {
                await messageBox.Send(CancellationToken.None);
            }
        }
        catch (Exception exception)
        {
            _logger.Error(exception, "Error when dispatching a deferred direct event batch of {DirectEventCount} events",
                batch.DirectEvents.Count);
        }
    }

    /// <summary>
    /// Skips resolving the captures entirely when nothing was captured. Each registered capture is
    /// matched to stored state by its runtime type, the key written when the batch was built. A
    /// capture with no stored state is not called, and stored state with no matching registration
    /// is ignored.
    /// </summary>
    private async Task RestoreCapturedContextsAsync(ILifetimeScope scope, DeferredDirectEventBatch batch)
    {
        if (batch.CapturedContexts.Count == 0)
        {
            return;
        }

        foreach (var capture in scope.Resolve<IEnumerable<IDirectEventDeferralContextCapture>>())
        {
            var captureType = capture.GetType();

            foreach (var captured in batch.CapturedContexts)
            {
                if (captured.Key == captureType)
                {
                    await capture.RestoreAsync(scope, captured.Value, CancellationToken.None);
                }
            }
        }
    }

    /// <summary>
    /// Registrations made here override the parent's for this batch's scope only. When the batch
    /// has no HTTP context or correlation id, those services resolve from the root registrations
    /// instead.
    /// </summary>
    private ILifetimeScope CreateBatchScope(DeferredDirectEventBatch batch)
    {
        return _rootScope.BeginLifetimeScope(builder =>
        {
            // Seed the original HTTP context (and user provider) so ambient user/auth-profile resolution works from the
            // background dispatch exactly as it did in the request.

            if (batch.HttpContext is not null)
            {
                // One instance serves both interfaces, so user id lookups read the same seeded
                // context as HTTP context lookups.
                builder.RegisterInstance(new SeededHttpContextService(batch.HttpContext))
                    .As<IHttpContextService>()
                    .As<IUserIdProvider>();
            }

            // Seed the original correlation context.

            if (batch.CorrelationId is not null)
            {
                // The header may be null; only the id decides whether a correlation context is
                // seeded.
                builder.RegisterInstance(
                        new SeededCorrelationContextAccessor(new CorrelationContext(batch.CorrelationId,
                            batch.CorrelationHeader))).As<ICorrelationContextAccessor>();
            }
        });
    }
}
