/*
 * Batch of payloads read by Dequeue, with a count, an Any flag and a delivery callback invoked per
 * payload.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue;

public interface IMessageQueueBatch
{
    long GetCount(CancellationToken cancellationToken);
    MessagePayload Dequeue(CancellationToken cancellationToken);
    bool Any { get; }
    Func<MessageQueueDeliveryStatus, MessagePayload, Exception?, CancellationToken, Task> OnDelivery { get; }
}
