using MediatR;

namespace Weltetor.Wildcat.Shared.Events.ConsumerEvents;

/// <summary>
/// Marks a consumer event.
/// </summary>
public interface IConsumerEvent : INotification
{
}
