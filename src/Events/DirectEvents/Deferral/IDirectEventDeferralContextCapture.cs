using Autofac;

namespace Weltetor.Wildcat.Shared.Events.DirectEvents.Deferral;

/// <summary>
/// Service-supplied strategy for snapshotting provider-specific async scopes that should flow from
/// the publishing consumer into the deferred batch scope. Each service with its own async-local
/// provider (e.g. an <c>ITracingContext</c>) registers an implementation; services without any
/// async providers don't register anything and the Optional&lt;&gt; dependency falls through to the
/// no-capture path, which logs a one-shot warning at startup.
/// </summary>
/// <remarks>
/// Capture and restore are deliberately split into async halves. Providers that need to serialize
/// state over HTTP via the service's C&amp;C bus consumer (e.g. a TracingContext) can round-trip
/// without the caller blocking inside a sync-over-async bridge.
///
/// Capture runs OUTSIDE the publisher DbContext's lifetime (after SaveChanges returns) — queries fired
/// during capture still have a live DbContext while SaveChanges is running, so the captured state is
/// effectively "independent of DbContext" when it reaches the batch scope.
/// </remarks>
public interface IDirectEventDeferralContextCapture
{
    /// <summary>
    /// The returned object is opaque to callers and is handed back unchanged to RestoreAsync.
    /// </summary>
    Task<object> CaptureAsync(CancellationToken cancellationToken);
    /// <summary>
    /// Restores into the batch scope passed in, so providers must resolve their async-local state
    /// from that scope rather than the publisher's.
    /// </summary>
    Task RestoreAsync(ILifetimeScope batchScope, object captured, CancellationToken cancellationToken);
}
