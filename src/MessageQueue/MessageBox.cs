/*
 * Collects outgoing envelopes in memory and publishes them in batches through pooled producers.
 * PostMessage and PostOrderedMessage build envelopes and enqueue them under _queueLock. Send waits
 * until the Kafka settings report ready, swaps the queue for an empty one under the same lock,
 * groups the payloads by producer and produces one batch per producer. _sendLock keeps Send calls
 * from overlapping, and posting still works during a send because new envelopes land in the fresh
 * queue. Dequeue removes payloads directly, outside that batching path.
 */
using System.Collections.Concurrent;
using System.Globalization;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.MessageQueue.Clients;
using Weltetor.Wildcat.Shared.Services;
using Microsoft.Extensions.Options;
using Serilog;
using Serilog.Events;

namespace Weltetor.Wildcat.Shared.MessageQueue;

public class MessageBox : IMessageBox
{
    protected readonly IMessageQueueFactory _messageQueueFactory;
    protected readonly IXCorrelationIdProvider _xCorrelationIdProvider;
    protected readonly KafkaClientSettings? _kafkaClientSettings;
    protected readonly ILogger _logger;
    /// <summary>
    /// Not readonly because Send replaces the queue. Every enqueue and every swap reads this field
    /// under _queueLock, so an envelope lands either in the batch being sent or in the next one.
    /// </summary>
    protected ConcurrentQueue<IEnvelope> _envelopes;
    private readonly object _queueLock = new();
    /// <summary>
    /// Allows one Send at a time, so two batches from this box are not produced in parallel.
    /// </summary>
    private readonly SemaphoreSlim _sendLock = new(1, 1);

    public MessageBox(
        IMessageQueueFactory messageQueueFactory,
        IXCorrelationIdProvider xcorrelation,
        IOptions<KafkaClientSettings> options,
        ILogger logger)
    {
        _messageQueueFactory = messageQueueFactory;
        _xCorrelationIdProvider = xcorrelation;
        _kafkaClientSettings = options?.Value;
        _logger = logger;
        _envelopes = [];
    }

    /// <summary>
    /// Leaves every field at its default, including a null _envelopes, so a derived class must
    /// assign whatever the members it keeps using depend on.
    /// </summary>
    protected MessageBox()
    {
    }

    /// <summary>
    /// Passed along with every batch that Send produces; only derived classes can assign it.
    /// </summary>
    public Func<MessageQueueDeliveryStatus, MessagePayload, Exception?, CancellationToken, Task>? OnDelivery { get; protected set; }

    public bool Any => _envelopes.Count > 0;

    public virtual async Task<IMessageQueueResult?> Send(CancellationToken cancellationToken)
    {
        if (_envelopes.IsEmpty)
        {
            return null;
        }

        if (_kafkaClientSettings == null || !_kafkaClientSettings.GetIsEnabled())
        {
            _logger.Warning("Kafka settings missing or disabled, skipping producing.");
            return null;
        }

        // Polls readiness with a growing delay: retry n waits min(n*100, 3000) ms, so retry 1
        // waits 100 ms, retry 10 waits 1000 ms and retry 30 onward waits 3000 ms. Only readiness,
        // a queued meta_migrations envelope or cancellation ends the loop. Cancellation during the
        // delay throws instead of returning null.
        var retries = 0;
        while (!_kafkaClientSettings.GetIsReady())
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return null;
            }

            // If the queued messages are (scrict) meta_migrations, continue anyway.
            if (_envelopes.Any(i => string.Equals(i.Topic, "meta_migrations")))
            {
                break;
            }

            await Task.Delay(Math.Min(++retries * 100, 3000), cancellationToken);
            // Logs a warning from the 11th retry and an error from the 26th, and repeats it on
            // every later retry.
            if (retries > 10)
            {
                var level = LogEventLevel.Warning;
                if (retries > 25)
                {
                    level = LogEventLevel.Error;
                }

                _logger.Write(level, "Cannot produce on message queue, Migrations is not done. Try {Retries}", retries);
            }
        }

        // Taken after the readiness wait, so a waiting call does not hold the lock. A cancelled
        // wait throws before the try block, so Release only runs for a lock that was acquired.
        await _sendLock.WaitAsync(cancellationToken);
        try
        {
            ConcurrentQueue<IEnvelope> queue;
            // Swapping instead of draining means envelopes posted from this point on go to the
            // next Send.
            lock (_queueLock)
            {
                queue = _envelopes;
                _envelopes = [];
            }

            // All unordered payloads share one pooled producer, picked when first needed. Each
            // ordering key maps to a fixed producer, so payloads with the same key go through the
            // same producer in queue order.
            var unorderedProducer = null as IProducer;
            var producerEnvelopes = new Dictionary<IProducer, List<MessagePayload>>();
            foreach (var item in queue)
            {
                var payload = item.GetPayload();
                // GetHeader returns an empty string for a missing header, and the IsNullOrEmpty
                // check treats that as unordered.
                var orderingKey = payload.GetHeader(OrderedMessageRouting.KeyHeader);
                var producer = string.IsNullOrEmpty(orderingKey)
                    ? unorderedProducer ??= _messageQueueFactory.GetPooledProducer()
                    : _messageQueueFactory.GetPooledProducer(orderingKey);
                // Producers are the dictionary keys, so different ordering keys that map to the
                // same pooled producer share one list.
                if (!producerEnvelopes.TryGetValue(producer, out var list))
                {
                    list = [];
                    producerEnvelopes.Add(producer, list);
                }

                list.Add(payload);
            }

            var results = new List<IMessageQueueResult?>();
            foreach (var item in producerEnvelopes)
            {
                var result = await item.Key.Produce(new Kafka.Clients.Data.MessageQueueQueue(item.Value, OnDelivery), cancellationToken);
                if (result != null)
                {
                    results.Add(result);
                }
            }

            // Null results are dropped. Exactly one result is returned as it is, and any other
            // count, zero included, is wrapped in a composite.
            return results.Count == 1 ? results[0] : new Kafka.Clients.Data.CompositeMessageQueueResult(results);
        }
        finally
        {
            _sendLock.Release();
        }
    }

    public virtual IEnvelope PostMessage(
        string topic,
        EventTypes eventType,
        IReadOnlyCollection<IMessageQueueDto?>? data,
        CultureInfo? culture = null,
        DateTime? originalTime = null)
    {
        // Takes the topic prefix from a pooled producer, which also advances the factory's
        // round-robin counter. A missing correlation provider or id gets a fresh Guid, and the
        // time defaults to UTC now.
        var envelope = new Envelope(topic, _messageQueueFactory.GetPooledProducer().TopicPrefix, eventType, data, culture, _xCorrelationIdProvider?.CorrelationId ?? Guid.NewGuid(), originalTime ?? DateTime.UtcNow);

        var e = envelope;
        lock (_queueLock)
        {
            _envelopes.Enqueue(e);
        }

        return e;
    }

    public virtual IEnvelope PostOrderedMessage(
        string topic,
        string orderingKey,
        EventTypes eventType,
        IReadOnlyCollection<IMessageQueueDto?>? data,
        CultureInfo? cultureInfo = null,
        DateTime? originalTime = null)
    {
        // An ordered message needs a non-blank key and a configured topic with a positive
        // partition count, because the key is hashed onto that count. Otherwise this throws before
        // anything is enqueued.
        ArgumentException.ThrowIfNullOrWhiteSpace(orderingKey);

        if (_kafkaClientSettings?.TopicSettings == null ||
            !_kafkaClientSettings.TopicSettings.TryGetValue(topic, out var topicSettings) ||
            topicSettings.Partitions <= 0)
        {
            throw new InvalidOperationException($"Ordered topic {topic} requires an explicit fixed partition count.");
        }

        var envelope = new Envelope(
            topic,
            _kafkaClientSettings.TopicPrefix,
            eventType,
            data,
            cultureInfo,
            _xCorrelationIdProvider?.CorrelationId ?? Guid.NewGuid(),
            originalTime ?? DateTime.UtcNow);

        // Both headers travel with the payload: the key picks the producer in Send, and the
        // partition header holds the key's bucket. For example, with 6 partitions the bucket is a
        // value from 0 to 5, stored as text by AddHeader.
        envelope.GetPayload().AddHeader(OrderedMessageRouting.KeyHeader, orderingKey);
        envelope.GetPayload().AddHeader(
            OrderedMessageRouting.PartitionHeader,
            OrderedMessageRouting.GetBucket(orderingKey, topicSettings.Partitions));

        lock (_queueLock)
        {
            _envelopes.Enqueue(envelope);
        }

        return envelope;
    }

    public virtual long GetCount(CancellationToken cancellationToken)
    {
        // An unlocked snapshot that can change as soon as it is read.
        return _envelopes.Count;
    }

    public virtual MessagePayload? Dequeue(CancellationToken cancellationToken)
    {
        // Takes the oldest envelope directly, bypassing Send and the producers. TryDequeue fails
        // only once the queue has emptied, and the loop then ends with null.
        while (!_envelopes.IsEmpty)
        {
            if (_envelopes.TryDequeue(out var envelope))
            {
                return envelope.GetPayload();
            }
        }

        return null;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Only the semaphore is disposed here; the producers come from the factory pool.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposing)
        {
            return;
        }

        _sendLock.Dispose();
    }
}
