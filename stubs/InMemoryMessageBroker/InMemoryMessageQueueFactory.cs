// Stands in for MessageQueue/MessageQueueFactory.cs (Kafka clients) behind IMessageQueueFactory: hands out clients of the in-process MessageBroker.
using Weltetor.Wildcat.Shared.MessageQueue;
using Weltetor.Wildcat.Shared.MessageQueue.Clients;
using Microsoft.Extensions.Options;
using Serilog;

namespace Weltetor.Wildcat.Stubs.InMemoryMessageBroker;

/// <summary>
/// Clients of one broker, using the host's <see cref="KafkaClientSettings"/> for the topic prefix,
/// the consumer group, the producer id and the producer pool size.
/// </summary>
public class InMemoryMessageQueueFactory : IMessageQueueFactory
{
    private readonly MessageBroker _broker;
    private readonly KafkaClientSettings _settings;
    private readonly ILogger _logger;
    private readonly List<IProducer> _pooledProducers = [];
    private int _nth;

    public InMemoryMessageQueueFactory(MessageBroker broker, IOptions<KafkaClientSettings> options, ILogger logger)
    {
        _broker = broker;
        _settings = options.Value;
        _logger = logger;

        for (var i = 0; i < Math.Max(1, _settings.PooledProducers); i++)
            _pooledProducers.Add(CreateNewProducer());
    }

    public IConsumer CreateNewConsumer() => CreateNewConsumer(false);

    public IConsumer CreateNewConsumer(bool storeOffsets) => new InMemoryConsumer(_broker, _settings.GroupId, _settings.TopicPrefix, storeOffsets);

    public IProducer CreateNewProducer() => new InMemoryProducer(_broker, _settings.TopicPrefix, _settings.ProducerId, _logger);

    public IAdmin CreateNewAdmin() => new InMemoryAdmin(_broker, _settings.TopicPrefix);

    public IProducer GetPooledProducer()
    {
        var nth = Interlocked.Increment(ref _nth);
        return _pooledProducers[(int)((uint)nth % _pooledProducers.Count)];
    }

    public IProducer GetPooledProducer(string orderingKey)
    {
        return _pooledProducers[OrderedMessageRouting.GetBucket(orderingKey, _pooledProducers.Count)];
    }
}
