/*
 * Dispatches one direct event asynchronously, taking a cancellation token.
 */
namespace Weltetor.Wildcat.Shared.Events.DirectEvents;

public interface IDirectEventDispatcher
{
    Task DispatchAsync(IDirectEvent directEvent, CancellationToken cancellationToken);
}
