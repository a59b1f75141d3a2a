using System;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.Models.HttpContexts;

namespace Weltetor.Wildcat.Shared.Events.DirectEvents.Deferral;

/// <summary>
///     A captured direct event dispatch batch queued for off-request dispatch.
/// </summary>
public class DeferredDirectEventBatch
{
    /// <summary>
    /// Captures everything the worker needs in order to replay dispatch outside the request. A null
    /// capture list becomes an empty array, so readers never see null.
    /// </summary>
    public DeferredDirectEventBatch(
        IReadOnlyList<IDirectEvent> directEvents,
        HttpContext httpContext,
        string correlationId,
        string correlationHeader,
        IReadOnlyList<KeyValuePair<Type, object>>? capturedContexts = null)
    {
        DirectEvents = directEvents;
        HttpContext = httpContext;
        CorrelationId = correlationId;
        CorrelationHeader = correlationHeader;
        CapturedContexts = capturedContexts ?? Array.Empty<KeyValuePair<Type, object>>();
        // The timestamp is taken at construction, not at enqueue. The worker's lag metric measures
        // from this point.
        EnqueuedAtUtc = DateTime.UtcNow;
    }

    /// <summary>
    ///     The direct events contained in this batch.
    /// </summary>
    public IReadOnlyList<IDirectEvent> DirectEvents { get; }

    /// <summary>
    ///     The original HTTP context to seed during background dispatch. May be null for protocol/system events.
    /// </summary>
    public HttpContext? HttpContext { get; }

    /// <summary>
    ///     The original correlation id, if any.
    /// </summary>
    public string? CorrelationId { get; }

    /// <summary>
    ///     The original correlation header name, if any.
    /// </summary>
    public string? CorrelationHeader { get; }

    /// <summary>
    ///     Contexts captured by <see cref="IDirectEventDeferralContextCapture" /> registrations that restore optional
    ///     ambient state which is not part of the core seeded context.
    /// </summary>
    public IReadOnlyList<KeyValuePair<Type, object>> CapturedContexts { get; }

    /// <summary>
    ///     When the batch was enqueued for deferred dispatch.
    /// </summary>
    public DateTime EnqueuedAtUtc { get; }
}
