using MediatR;

namespace Weltetor.Wildcat.Shared.Events.DomainEvents;

/// <summary>
/// Marks a domain event.
/// </summary>
public interface IDomainEvent : INotification
{
}
