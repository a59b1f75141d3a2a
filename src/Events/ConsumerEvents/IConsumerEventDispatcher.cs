/*
 * Single-method contract that dispatches one consumer event asynchronously, with cancellation.
 */
namespace Weltetor.Wildcat.Shared.Events.ConsumerEvents;

public interface IConsumerEventDispatcher
{
    Task DispatchAsync(IConsumerEvent consumerEvent, CancellationToken cancellationToken);
}
