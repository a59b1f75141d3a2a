/*
 * MediatR notification handler contract limited to direct events; it re-declares Handle with a
 * directEvent parameter.
 */
using Weltetor.Wildcat.Shared.Events.DirectEvents;
using MediatR;

namespace Weltetor.Wildcat.Shared.Events.DirectEventHandlers;

public interface IDirectEventHandler<TDirectEvent> : INotificationHandler<TDirectEvent> where TDirectEvent : IDirectEvent
{
    Task Handle(TDirectEvent directEvent, CancellationToken cancellationToken);
}
