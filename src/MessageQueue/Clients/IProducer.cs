namespace Weltetor.Wildcat.Shared.MessageQueue.Clients;

public interface IProducer : IDisposable
{
    Guid ProducerId { get; }
    /// <summary>
    /// LockId pairs with ProducerId so callers can tell producers apart when sharing a pool.
    /// </summary>
    Guid LockId { get; }
    string TopicPrefix { get; }
    /// <summary>
    /// This method attempts to produce the messages to the topics.
    /// </summary>
    Task<IMessageQueueResult> Produce(IMessageQueueBatch envelopeBatch, CancellationToken cancellationToken);
}
