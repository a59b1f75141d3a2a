namespace Weltetor.Wildcat.Shared.Events.DirectEvents.Deferral;

/// <summary>
/// Orchestrator that consults every registered <c>IDirectEventDeferralProvider</c> and, if any
/// opts in, routes the matching subset of the rolled-up event batch into the deferred pipeline
/// after the service's database commit. Singleton — wired as a concrete registration in each
/// service's CQRS module so consumer-side code depends on the interface.
/// </summary>
public interface IDirectEventDeferralService
{
    /// <summary>
    /// Filter the batch against registered providers; capture the async context on success
    /// (falling through to the inline path on capture failure); and enqueue the work on the
    /// deferral implementation's queue. Returns true if any event in the batch was deferred.
    /// </summary>
    Task<bool> TryDeferAsync(IReadOnlyList<IDirectEvent> directEvents, CancellationToken cancellationToken);
}
