// Stands in for the Kafka producer (MessageQueue/Clients/Producer.cs): writes batches to the in-process MessageBroker.
using System.Globalization;
using System.Text;
using Weltetor.Wildcat.Shared.MessageQueue;
using Weltetor.Wildcat.Shared.MessageQueue.Clients;
using Serilog;

namespace Weltetor.Wildcat.Stubs.InMemoryMessageBroker;

/// <summary>
/// Appends each payload of a batch to its (already prefixed) topic, with its headers plus
/// "ProducerId"; an "OrderingPartition" header picks the partition, else the key does. Each
/// delivery is reported to the batch's OnDelivery; an unordered failure without OnDelivery is
/// logged and skipped, an ordered failure fails the batch, as the Kafka producer does.
/// </summary>
public class InMemoryProducer : IProducer
{
    private readonly MessageBroker _broker;
    private readonly ILogger _logger;

    public InMemoryProducer(MessageBroker broker, string topicPrefix, Guid producerId, ILogger logger)
    {
        _broker = broker;
        _logger = logger;
        TopicPrefix = topicPrefix;
        ProducerId = producerId;
    }

    public Guid ProducerId { get; }

    public Guid LockId => ProducerId;

    public string TopicPrefix { get; }

    public async Task<IMessageQueueResult> Produce(IMessageQueueBatch envelopeBatch, CancellationToken cancellationToken)
    {
        if (envelopeBatch == null || !envelopeBatch.Any)
            return null!;

        var result = new ProduceResult();
        try
        {
            var payload = envelopeBatch.Dequeue(cancellationToken);
            while (payload != null)
            {
                cancellationToken.ThrowIfCancellationRequested();
                await ProduceOne(envelopeBatch, payload, cancellationToken);
                result.Increment();
                payload = envelopeBatch.Dequeue(cancellationToken);
            }

            result.SetDone(null);
        }
        catch (Exception ex)
        {
            result.SetDone(ex);
        }

        return result;
    }

    public void Dispose()
    {
    }

    private async Task ProduceOne(IMessageQueueBatch batch, MessagePayload payload, CancellationToken cancellationToken)
    {
        try
        {
            var headers = new Dictionary<string, string>(payload.Headers) { ["ProducerId"] = ProducerId.ToString() };
            var orderingPartition = payload.GetHeader(OrderedMessageRouting.PartitionHeader);
            int? partition = string.IsNullOrEmpty(orderingPartition) ? null : int.Parse(orderingPartition, CultureInfo.InvariantCulture);
            _broker.Append(payload.Metadata.Topic, partition, payload.Key, Encoding.UTF8.GetBytes(payload.Value!.ToString()), headers);

            if (batch.OnDelivery != null)
                await batch.OnDelivery(MessageQueueDeliveryStatus.Persisted, payload, null, cancellationToken);
        }
        catch (Exception ex)
        {
            if (batch.OnDelivery != null)
                await batch.OnDelivery(MessageQueueDeliveryStatus.Exception, payload, ex, cancellationToken);
            else
                _logger.Error(ex, "Error on Produce to {Topic}", payload.Metadata.Topic);

            if (!string.IsNullOrEmpty(payload.GetHeader(OrderedMessageRouting.PartitionHeader)))
                throw;
        }
    }

    private sealed class ProduceResult : IMessageQueueResult
    {
        private long _count;

        public bool IsDone { get; private set; }

        public long MessagesProcessed => Interlocked.Read(ref _count);

        public Exception? Exception { get; private set; }

        public Task WaitForCompletion(CancellationToken cancellationToken) => Task.CompletedTask;

        public void Increment() => Interlocked.Increment(ref _count);

        public void SetDone(Exception? exception)
        {
            Exception = exception;
            IsDone = true;
        }
    }
}
