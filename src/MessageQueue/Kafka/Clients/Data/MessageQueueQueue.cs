/*
 * Holds one batch of message payloads in a plain FIFO queue that the producer drains one item at a
 * time, along with an optional callback for each message's delivery. Any reports whether the batch
 * had items when it was built, and it turns false once Dequeue is called on an empty queue.
 */
using Confluent.Kafka;

namespace Weltetor.Wildcat.Shared.MessageQueue.Kafka.Clients.Data;

public class MessageQueueQueue : IMessageQueueBatch
{
    private readonly Queue<MessagePayload> _envelopes;

    public MessageQueueQueue(IEnumerable<MessagePayload> envelopes, Func<MessageQueueDeliveryStatus, MessagePayload, Exception?, CancellationToken, Task>? onDelivery = null) : this()
    {
        _envelopes = new Queue<MessagePayload>(envelopes);
        OnDelivery = onDelivery;
        Any = _envelopes.Count > 0;
    }

    public MessageQueueQueue(System.Collections.Concurrent.ConcurrentQueue<IEnvelope> snapshot)
    {
        _envelopes = new Queue<MessagePayload>();
        // Drains the concurrent queue into the local one and skips envelopes whose payload is
        // null; OnDelivery stays null for batches built this way.
        while (snapshot.Count > 0)
        {
            if (snapshot.TryDequeue(out var item))
            {
                var payload = item.GetPayload();
                if (payload != null)
                {
                    _envelopes.Enqueue(payload);
                }
            }
        }

        Any = _envelopes.Count > 0;
    }

    protected MessageQueueQueue()
    {
    }

    public Func<MessageQueueDeliveryStatus, MessagePayload, Exception?, CancellationToken, Task>? OnDelivery { get; } = null;

    public bool Any { get; private set; }

    public virtual long GetCount(CancellationToken cancellationToken)
    {
        return _envelopes.Count;
    }

    public virtual MessagePayload? Dequeue(CancellationToken cancellationToken)
    {
        if (_envelopes.Count > 0)
        {
            return _envelopes.Dequeue();
        }

        Any = false;
        return null;
    }
}
