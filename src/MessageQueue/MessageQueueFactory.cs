/*
 * Creates Kafka admins, consumers and producers from one shared settings object, and builds a
 * fixed pool of producers at construction. The CreateNew methods return a new instance on every
 * call. GetPooledProducer hands out pool members either round-robin or by ordering key.
 */
using Weltetor.Wildcat.Shared.MessageQueue.Clients;
using Weltetor.Wildcat.Shared.Metrics;
using Microsoft.Extensions.Options;
using Serilog;

namespace Weltetor.Wildcat.Shared.MessageQueue;

public class MessageQueueFactory : IMessageQueueFactory
{
    private readonly KafkaClientSettings _kafkaClientSettings;
    private readonly IMetricsManager? _metricsManager;
    private readonly ILogger _logger;
    private readonly List<IProducer> _pooledProducers = [];
    private int _nth = 0;

    public MessageQueueFactory(
        IOptions<KafkaClientSettings> options,
        ILogger logger,
        IMetricsManager metricsManager)
    {
        _kafkaClientSettings = options.Value;
        _logger = logger;
        _metricsManager = metricsManager;

        // Clamps the pool size to at least 1 and writes it back into the shared settings object,
        // so the modulo by pool size never divides by zero.
        _kafkaClientSettings.PooledProducers = Math.Max(1, _kafkaClientSettings.PooledProducers);
        for (var i = 0; i < _kafkaClientSettings.PooledProducers; i++)
        {
            _pooledProducers.Add(CreateNewProducer());
        }
    }

    public IAdmin CreateNewAdmin()
    {
        return new Admin(_kafkaClientSettings, _logger);
    }

    public IConsumer CreateNewConsumer()
    {
        return new Consumer(_logger, _kafkaClientSettings);
    }

    public IConsumer CreateNewConsumer(bool storeOffsets)
    {
        return new Consumer(_logger, _kafkaClientSettings, storeOffsets);
    }

    public IProducer CreateNewProducer()
    {
        return new Producer(_logger, _kafkaClientSettings, _kafkaClientSettings.ProducerId, _metricsManager);
    }

    public IProducer GetPooledProducer()
    {
        // The counter wraps past int.MaxValue, and casting to uint keeps the index non-negative.
        // With 3 producers, the calls return indexes 1, 2, 0, 1 and so on.
        var nth = Interlocked.Increment(ref _nth);
        return _pooledProducers[(int)((uint)nth % _pooledProducers.Count)];
    }

    public IProducer GetPooledProducer(string orderingKey)
    {
        // The same key always yields the same producer for a given pool size.
        return _pooledProducers[OrderedMessageRouting.GetBucket(orderingKey, _pooledProducers.Count)];
    }
}
