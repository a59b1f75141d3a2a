/*
 * Dispatches one envelope asynchronously and returns a bool.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue;

public interface IEnvelopeDispatcher
{
    Task<bool> DispatchAsync(IEnvelope evenlope, CancellationToken cancellationToken);
}
