/*
 * Offers immediate dispatch of an integration event, plus a QueueAsync and SendQueueAsync pair in
 * which the queue is sent by a separate call.
 */
namespace Weltetor.Wildcat.Shared.Events.IntegrationEvents;

public interface IIntegrationEventDispatcher
{
    Task DispatchAsync(IIntegrationEvent integrationEvent, CancellationToken cancellationToken);
    Task QueueAsync(IIntegrationEvent integrationEvent, CancellationToken cancellationToken);
    Task SendQueueAsync(CancellationToken cancellationToken);
}
