/*
 * MediatR notification handler contract limited to consumer events; it re-declares Handle with a
 * consumerEvent parameter.
 */
using Weltetor.Wildcat.Shared.Events.ConsumerEvents;
using MediatR;

namespace Weltetor.Wildcat.Shared.Events.ConsumerEventHandlers;

public interface IConsumerEventHandler<TConsumerEvent> : INotificationHandler<TConsumerEvent> where TConsumerEvent : IConsumerEvent
{
    Task Handle(TConsumerEvent consumerEvent, CancellationToken cancellationToken);
}
