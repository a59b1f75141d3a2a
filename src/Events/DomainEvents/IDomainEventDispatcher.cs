/*
 * Dispatches one domain event asynchronously, taking a cancellation token.
 */
namespace Weltetor.Wildcat.Shared.Events.DomainEvents;

public interface IDomainEventDispatcher
{
    Task DispatchAsync(IDomainEvent domainEvent, CancellationToken cancellationToken);
}
