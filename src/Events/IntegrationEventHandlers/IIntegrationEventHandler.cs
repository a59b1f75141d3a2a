/*
 * MediatR notification handler contract limited to integration events; it re-declares Handle with
 * an integrationEvent parameter, keeping event types apart.
 */
using Weltetor.Wildcat.Shared.Events.IntegrationEvents;
using MediatR;

namespace Weltetor.Wildcat.Shared.Events.IntegrationEventHandlers;

public interface IIntegrationEventHandler<TIntegrationEvent> : INotificationHandler<TIntegrationEvent> where TIntegrationEvent : IIntegrationEvent
{
    Task Handle(TIntegrationEvent integrationEvent, CancellationToken cancellationToken);
}
