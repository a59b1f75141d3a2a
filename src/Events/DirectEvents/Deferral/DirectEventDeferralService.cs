/*
 * Decides whether a batch of direct events is handed to the background worker or left for the
 * caller to dispatch inline. TryDeferAsync returns false at once when deferral is disabled, the
 * list is null or empty, or the queue is not accepting. Otherwise it packs the current HTTP
 * context, correlation id and header, and every non-null state from the registered context
 * captures into a DeferredDirectEventBatch, then tries to enqueue it. A capture failure or a queue
 * rejection is logged, counted as a fallback with a reason label, and reported as false.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Weltetor.Wildcat.Shared.Authentication.HttpContexts;
using Weltetor.Wildcat.Shared.Metrics;
using Weltetor.Wildcat.Shared.Metrics.Counters;
using CorrelationId.Abstractions;
using Microsoft.Extensions.Options;
using Serilog;

namespace Weltetor.Wildcat.Shared.Events.DirectEvents.Deferral;

/// <summary>
///     Captures the dispatch context of a batch of <see cref="IDirectEvent" /> instances and queues the batch for dispatch
///     after the originating request scope has completed (success or failure).
/// </summary>
/// <remarks>
///     The HTTP context service and the context captures are accessed lazily so that deferral never creates or resolves
///     those services when deferral does not apply.
/// </remarks>
public class DirectEventDeferralService : IDirectEventDeferralService
{
    private readonly DeferredDirectEventQueue _queue;
    private readonly Lazy<IHttpContextService> _httpContextService;
    private readonly Lazy<IEnumerable<IDirectEventDeferralContextCapture>> _contextCaptures;
    private readonly ICorrelationContextAccessor? _correlationContextAccessor;
    private readonly ILogger _logger;
    /// <summary>
    /// Read once at construction; deferral is off when the options or their value are missing.
    /// </summary>
    private readonly bool _enabled;
    private readonly ICounter? _deferredBatchesCounter;
    private readonly ICounter? _fallbacksCounter;

    public DirectEventDeferralService(
        DeferredDirectEventQueue queue,
        Lazy<IHttpContextService> httpContextService,
        Lazy<IEnumerable<IDirectEventDeferralContextCapture>> contextCaptures,
        ICorrelationContextAccessor correlationContextAccessor,
        IOptions<DirectEventDeferralOptions>? options,
        IMetricsManager? metricsManager,
        ILogger logger)
    {
        _queue = queue;
        _httpContextService = httpContextService;
        _contextCaptures = contextCaptures;
        _correlationContextAccessor = correlationContextAccessor;
        _logger = logger;
        _enabled = options?.Value?.Enabled ?? false;
        _deferredBatchesCounter = metricsManager?.GetMetric("direct_event_deferred_batches") as ICounter;
        _fallbacksCounter = metricsManager?.GetMetric("direct_event_deferral_fallbacks") as ICounter;
    }

    /// <summary>
    /// False means the caller still owns the events and must dispatch them inline; true means the
    /// worker now owns the batch.
    /// </summary>
    public async Task<bool> TryDeferAsync(IReadOnlyList<IDirectEvent> directEvents, CancellationToken cancellationToken)
    {
        // Checking IsAccepting here avoids capturing context for a batch the queue would refuse.
        // The queue can still stop accepting before TryEnqueue below, which then reports the
        // rejection.
        if (!_enabled || directEvents is null || directEvents.Count == 0 || !_queue.IsAccepting)
        {
            return false;
        }

        DeferredDirectEventBatch batch;

        // Covers both the HTTP context lookup and every context capture; any exception from them
        // becomes a "capture_failed" fallback.
        try
        {
            // Capture the ambient HTTP context once at enqueue time so the worker can seed its scope with it.
            var httpContext = await _httpContextService.Value.GetHttpContextAsync(cancellationToken);

            // Id and header are both null when there is no accessor or no current correlation
            // context, and the worker then seeds no correlation context.
            batch = new DeferredDirectEventBatch(directEvents, httpContext,
                _correlationContextAccessor?.CorrelationContext?.CorrelationId,
                _correlationContextAccessor?.CorrelationContext?.Header,
                await CaptureContextsAsync(cancellationToken));
        }
        catch (Exception exception)
        {
            _logger.Warning(exception,
                "Failed to capture context for deferred direct event dispatch, falling back to inline dispatch");

            _fallbacksCounter?.Increase(1, "capture_failed");

            return false;
        }

        // Fails when acceptance was switched off after the earlier check, or when the bounded
        // channel is full or completed; TryWrite never waits for space.
        if (!_queue.TryEnqueue(batch))
        {
            _logger.Warning("Deferred direct event queue rejected a batch of {DirectEventCount} events, falling back to inline dispatch",
                directEvents.Count);

            _fallbacksCounter?.Increase(1, "queue_rejected");

            return false;
        }

        _deferredBatchesCounter?.Increase(1);

        return true;
    }

    /// <summary>
    /// Returns null rather than an empty list when there are no captures or none returned state;
    /// the batch constructor turns that null into an empty array. Each state is keyed by its
    /// capture's runtime type so the worker can hand it back to the matching registration.
    /// Exceptions from a capture propagate to the catch in TryDeferAsync.
    /// </summary>
    private async Task<IReadOnlyList<KeyValuePair<Type, object>>?> CaptureContextsAsync(CancellationToken cancellationToken)
    {
        var contextCaptures = _contextCaptures?.Value;

        if (contextCaptures is null)
        {
            return null;
        }

        List<KeyValuePair<Type, object>>? captured = null;

        foreach (var contextCapture in contextCaptures)
        {
            var state = await contextCapture.CaptureAsync(cancellationToken);

            if (state is not null)
            {
                // The list is allocated only when the first non-null state arrives.
                captured ??= new List<KeyValuePair<Type, object>>();
                captured.Add(new KeyValuePair<Type, object>(contextCapture.GetType(), state));
            }
        }

        return captured;
    }
}
