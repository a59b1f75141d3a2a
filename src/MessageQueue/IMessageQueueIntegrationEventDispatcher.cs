/*
 * Dispatches an integration event from a consumed envelope and returns a bool.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue;

public interface IMessageQueueIntegrationEventDispatcher
{
    Task<bool> DispatchFromConsumer(IEnvelope evenlope, CancellationToken cancellationToken);
}
