/*
 * MediatR notification handler contract limited to domain events; it re-declares Handle with a
 * domainEvent parameter.
 */
using Weltetor.Wildcat.Shared.Events.DomainEvents;
using MediatR;

namespace Weltetor.Wildcat.Shared.Events.DomainEventHandlers;

public interface IDomainEventHandler<TDomainEvent> : INotificationHandler<TDomainEvent> where TDomainEvent : IDomainEvent
{
    Task Handle(TDomainEvent domainEvent, CancellationToken cancellationToken);
}
