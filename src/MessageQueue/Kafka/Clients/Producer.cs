/*
 * Publishes batches of payloads to Kafka through one background worker. EnqueueBatch wraps each
 * batch in a MessageQueueResult and writes it to a bounded channel. The worker reads results in
 * order, sends their messages in groups of up to 200 concurrent produce calls, and marks each
 * result done with at most one exception. A fatal client error sets a flag, and the worker
 * rebuilds the client before its next batch. Dispose cancels the worker, waits while it drains the
 * channel, and then flushes and disposes the client.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Threading.Channels;
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.MessageQueue.Kafka.Clients.Data;
using Weltetor.Wildcat.Shared.Metrics;
using Weltetor.Wildcat.Shared.Metrics.Gauges;
using Confluent.Kafka;
using Serilog;
using Serilog.Events;

namespace Weltetor.Wildcat.Shared.MessageQueue.Kafka.Clients;

public class Producer : Client
{
    // Upper bound on the produce calls that are awaited together within one batch.
    private const int MaxInFlightProduces = 200;
    private readonly Channel<MessageQueueResult> _channel;
    private readonly CancellationTokenSource _cancellationTokenSource = new();
    private readonly IGauge? _gaugeInQueue;
    private readonly ProducerConfig _config;
    private IProducer<byte[], byte[]> _producer;
    private readonly Task _worker;
    private volatile bool _disposed;
    private volatile bool _fatal;

    public Producer(IKafkaClientSettings kafkaClientSettings, ILogger logger, Guid producerId, IMetricsManager? metricsManager) : base(logger)
    {
        // Copies the configured pairs into a new dictionary for the ProducerConfig, and
        // FillInConfig then adds the common client settings.
        _config = kafkaClientSettings.Configs == null ? new ProducerConfig() : new ProducerConfig(new Dictionary<string, string>(kafkaClientSettings.Configs!));
        _config = FillInConfig(_config, kafkaClientSettings);
        
        //producer
        _config.Partitioner = kafkaClientSettings.Partitioner;
        _config.MessageSendMaxRetries = kafkaClientSettings.MessageSendMaxRetries;
        _config.Acks = kafkaClientSettings.Acknowledgements;
        // Idempotence needs acknowledgement from all in-sync replicas, so Acks is set to All after
        // the configured value has been applied.
        _config.EnableIdempotence = true;
        _config.Acks = Acks.All;

        _gaugeInQueue = metricsManager?.GetGauge("kafka_producer_queue", []);
        // The capacity is at least 100, so a MaxProducerQueue of 20 still gives 100 slots. Many
        // callers may write, only the worker reads, and a full channel makes writers wait.
        var boundedChannelOptions = new BoundedChannelOptions(Math.Max(kafkaClientSettings.MaxProducerQueue, 100))
        {
            SingleReader = true,
            AllowSynchronousContinuations = true,
            SingleWriter = false,
            FullMode = BoundedChannelFullMode.Wait,
        };
        _channel = Channel.CreateBounded<MessageQueueResult>(boundedChannelOptions);
        ProducerId = producerId;

        _producer = BuildProducer();
        _worker = StartWorker(_cancellationTokenSource.Token);
    }

    public Guid ProducerId { get; }

    /// <summary>
    /// Returns null for a batch that was empty when it was built, without queuing anything. Callers
    /// await the returned result to learn when the worker has finished the batch.
    /// </summary>
    public async Task<IMessageQueueResult?> EnqueueBatch(IMessageQueueBatch envelopes, CancellationToken cancellationToken)
    {
        if (!envelopes.Any)
        {
            return null;
        }
        
        if (_disposed)
        {
            throw new TaskCanceledException("Producer has shutdown.");
        }

        var result = new MessageQueueResult(envelopes);
        // TryWrite is non-blocking — when the bounded channel is full the caller is
        // back-pressured by awaiting WriteAsync until the worker frees a slot. This
        // caps in-flight memory at the channel capacity instead of buffering
        // unboundedly.
        if (!_channel.Writer.TryWrite(result))
        {
            Logger.Warning("Kafka producer queue is full {KafkaProducerChannelCount}",
                _channel.Reader.CanCount ? _channel.Reader.Count : "<Unknown>");
            await _channel.Writer.WriteAsync(result, cancellationToken);
        }

        // The gauge counts messages that are still to be produced. Each Produce call lowers it by
        // one, and the worker resets it to zero when the channel is empty.
        _gaugeInQueue?.Increase(envelopes.GetCount(cancellationToken));
        
        return result;
    }
    
    protected override void Dispose(bool disposing)
    {
        if (_disposed)
        {
            return;
        }
        
        // Setting the flag first makes EnqueueBatch reject new batches. The worker then sees the
        // cancellation and drains what is already queued, and only after it returns are
        // outstanding messages flushed and the client disposed.
        _disposed = true;
        _cancellationTokenSource.Cancel();
        // Blocks the calling thread until the worker has drained the channel, and each remaining
        // batch can take up to its 30-second timeout.
        _worker.GetAwaiter().GetResult();
        _producer?.Flush(CancellationToken.None);
        _producer?.Dispose();
        _cancellationTokenSource.Dispose();
        base.Dispose(disposing);
    }
    
    protected async Task StartWorker(CancellationToken cancellationToken)
    {
        Logger.Information("Producer worker started");

        // The outer loop starts reading again after a batch timeout or an unexpected error, so one
        // failed batch does not stop the worker; only cancellation of the worker token ends it.
        while (!cancellationToken.IsCancellationRequested)
        {
            try
            {
                await foreach (var messageQueueResult in _channel.Reader.ReadAllAsync(cancellationToken).ConfigureAwait(false))
                {
                    // A fatal error flagged by OnProducerError is handled here, before the next
                    // batch starts, so that batch is sent on the rebuilt client.
                    ReplaceProducerIfFatal();
                    // Each batch gets its own 30-second budget. When it runs out, DoBatch records
                    // the cancellation on the result and rethrows, and the second catch below
                    // resumes reading.
                    using var batchTimeout = new CancellationTokenSource(TimeSpan.FromSeconds(30));
                    await DoBatch(messageQueueResult, batchTimeout.Token).ConfigureAwait(false);

                    if (_channel.Reader.CanCount && _channel.Reader.Count <= 0)
                    {
                        _gaugeInQueue?.Set(0);
                    }
                }
            }
            catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
            {
                Logger.Information("Producer worker shutting down, draining remaining items");
                break;
            }
            catch (OperationCanceledException)
            {
                // Batch-level cancellation already handled inside DoBatch
                continue;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Producer worker");
            }
        }
        
        // Completing the writer lets the drain loop below end once the channel is empty, and later
        // writes fail instead of waiting.
        _channel.Writer.TryComplete();
        try
        {
            // With CancellationToken.None the drain keeps reading until every queued batch has
            // been handled. Each batch still has its own 30-second timeout, and a timeout moves on
            // to the next batch.
            await foreach (var messageQueueResult in _channel.Reader.ReadAllAsync(CancellationToken.None).ConfigureAwait(false))
            {
                using var batchTimeout = new CancellationTokenSource(TimeSpan.FromSeconds(30));
                try
                {
                    await DoBatch(messageQueueResult, batchTimeout.Token).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    // Batch-level cancellation already handled inside DoBatch; keep draining
                    continue;
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Producer worker drain error");
        }
        _gaugeInQueue?.Set(0);
        Logger.Information("Producer worker shutdown");
    }

    /// <summary>
    /// Sends every payload of one batch and then completes its result. With 450 payloads, produce
    /// calls are awaited in groups of 200, 200 and 50, with Poll after each group. The result is
    /// marked done with no exception even when single messages failed, unless Produce rethrew a
    /// failure.
    /// </summary>
    protected async Task DoBatch(MessageQueueResult messageQueueResult, CancellationToken cancellationToken)
    {
        try
        {
            var start = Stopwatch.StartNew();
            var count = messageQueueResult.Envelopes.GetCount(cancellationToken);
            string topic;

            if (count > 0)
            {
                var payload = messageQueueResult.Envelopes.Dequeue(cancellationToken);
                // The topic comes from the first payload and is used only in the verbose timing
                // log.
                topic = payload.Metadata.Topic;

                // Keep up to MaxInFlightProduces produces outstanding before awaiting them
                // and polling the producer.
                var inFlight = new List<Task>(MaxInFlightProduces);
                while (payload != null)
                {
                    inFlight.Add(Produce(messageQueueResult, payload, cancellationToken));
                    payload = messageQueueResult.Envelopes.Dequeue(cancellationToken);

                    // A group is awaited when it reaches 200 calls or the queue is empty, so the
                    // last partial group is awaited before the result is marked done.
                    if (payload == null || inFlight.Count >= MaxInFlightProduces)
                    {
                        await Task.WhenAll(inFlight).ConfigureAwait(false);
                        inFlight.Clear();
                        Poll();
                    }
                }
            }
            else
            {
                topic = string.Empty;
            }

            start.Stop();
            messageQueueResult.SetIsDone(null);
            if (topic != string.Empty && Logger.IsEnabled(LogEventLevel.Verbose))
            {
                Logger.Verbose("Produced to {Topic} {BatchCount} messages in {Elasped} ({Average})",
                    topic, count, start.Elapsed, count > 0 ? TimeSpan.FromMilliseconds(start.Elapsed.TotalMilliseconds / count) : TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            // The exception is recorded before a cancellation is rethrown, so waiting callers see
            // the batch finish even on timeout. Other errors are logged and the worker goes on.
            messageQueueResult.SetIsDone(ex);
            if (ex is OperationCanceledException)
            {
                throw;
            }

            Logger.Error(ex, "Batch error");
        }

        Poll();
    }

    /// <summary>
    /// Sends one payload and reports the outcome. Failures go to the batch's OnDelivery callback,
    /// or to the log when there is no callback. They are rethrown only for messages with an
    /// OrderingPartition header, which then fails the whole batch through Task.WhenAll.
    /// </summary>
    protected async Task Produce(MessageQueueResult messageQueueResult, MessagePayload payload, CancellationToken cancellationToken)
    {
        try
        {
            try
            {
                // The key is encoded as ASCII, and the value is the UTF-8 bytes of its string
                // form; each header is also encoded as UTF-8.
                var message = new Message<byte[], byte[]>
                {
                    Key = Encoding.ASCII.GetBytes(payload.Key),
                    Value = Encoding.UTF8.GetBytes(payload.Value.ToString()!)
                };

                message.Headers = [];
                foreach (var header in payload.Headers)
                {
                    message.Headers.Add(header.Key, Encoding.UTF8.GetBytes(header.Value));
                }
                message.Headers.Add("ProducerId", Encoding.ASCII.GetBytes(ProducerId.ToString()));
                var orderingPartition = payload.GetHeader("OrderingPartition");
                DeliveryResult<byte[], byte[]> @delivered;
                // With an OrderingPartition header the message goes to that exact partition,
                // parsed with the invariant culture, and without it the configured partitioner
                // chooses. A value that is not an integer throws, and because the header is set,
                // the error is rethrown below.
                if (!string.IsNullOrEmpty(orderingPartition))
                {
                    var partition = int.Parse(orderingPartition, CultureInfo.InvariantCulture);
                    delivered = await _producer.ProduceAsync(new TopicPartition(payload.Metadata.Topic, partition), message, cancellationToken);
                }
                else
                {
                    delivered = await _producer.ProduceAsync(payload.Metadata.Topic, message, cancellationToken);
                }

                if (messageQueueResult?.Envelopes?.OnDelivery != null)
                {
                    // The client's persistence status is converted to MessageQueueDeliveryStatus
                    // by numeric value.
                    await messageQueueResult.Envelopes.OnDelivery((MessageQueueDeliveryStatus)delivered.Status, payload, null, cancellationToken);
                }
            }
            catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
            {
                // Cancellation of this batch's token is logged and passed up without calling
                // OnDelivery.
                Logger.Warning("Produce operation cancelled for topic {Topic}, Partition {Partition}", payload.Metadata.Topic, payload.Metadata.Partition);
                throw;
            }
            catch (Exception exception)
            {
                // A callback that throws is only logged, so it cannot replace the original produce
                // error.
                try
                {
                    if (messageQueueResult?.Envelopes?.OnDelivery != null)
                    {
                        await messageQueueResult.Envelopes.OnDelivery(MessageQueueDeliveryStatus.Exception, payload, exception, cancellationToken);
                    }
                    else
                    {
                        Logger.Error(exception, "Error on Produce. Payload: {Payload}. Metadata: {@Metadata}. Headers: {@Headers}",
                            payload?.Value.ToString(), payload?.Metadata, payload?.Headers);
                    }
                }
                catch (Exception callbackException)
                {
                    Logger.Error(callbackException, "Error on delivered. Payload: {Payload}. Metadata: {@Metadata}. Headers: {@Headers}",
                        payload?.Value.ToString(), payload?.Metadata, payload?.Headers);
                }

                // Rethrowing for ordered messages makes DoBatch record the failure on the result,
                // while unordered failures end here after being reported.
                if (!string.IsNullOrEmpty(payload.GetHeader("OrderingPartition")))
                {
                    throw;
                }
            }
        }
        finally
        {
            // Runs on success, failure and cancellation alike, so MessagesProcessed counts
            // attempts, not successful deliveries.
            messageQueueResult.Increment();
            _gaugeInQueue?.Decrease(1);
        }
    }

    private IProducer<byte[], byte[]> BuildProducer()
    {
        return new ProducerBuilder<byte[], byte[]>(_config)
            .SetErrorHandler(OnProducerError)
            .Build();
    }

    /// <summary>
    /// Handles errors reported by the client. A fatal one only sets a flag, because the replacement
    /// happens on the worker.
    /// </summary>
    private void OnProducerError(IProducer<byte[], byte[]> producer, Error error)
    {
        if (error.IsFatal)
        {
            _fatal = true;
            Logger.Warning("Kafka producer {ProducerId} entered a fatal state and will be replaced: {KafkaErrorCode}: {KafkaErrorReason}",
                ProducerId, error.Code, error.Reason);
        }
        else
        {
            Logger.Debug("Kafka producer error {KafkaErrorCode}: {KafkaErrorReason}", error.Code, error.Reason);
        }
    }

    /// <summary>
    /// Discards a producer that entered a fatal state and builds a new one in its place.
    /// The old producer is only disposed after the replacement was built successfully.
    /// </summary>
    private void ReplaceProducerIfFatal()
    {
        // Skipped once Dispose has started, because Dispose flushes and disposes whichever client
        // is current.
        if (!_fatal || _disposed)
        {
            return;
        }

        var oldProducer = _producer; // Is only disposed after succesfull replacement

        try
        {
            _producer = BuildProducer();
            _fatal = false;
            Logger.Information("Replaced fatally-failed Kafka producer {ProducerId}", ProducerId);
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Could not replace fatally-failed Kafka producer {ProducerId}", ProducerId);
            // On failure the flag stays set and the old client stays in place, so the next batch
            // tries the replacement again.
            return;
        }

        try
        {
            oldProducer?.Dispose();
        }
        catch (Exception ex)
        {
            Logger.Warning(ex, "Error disposing the replaced Kafka producer {ProducerId}", ProducerId);
        }
    }
    
    private void Poll()
    {
        // It should be called regularly to pull producer, it sends delivery reports to event producer OnDelivery
        try
        {
            // Poll with a zero timeout serves queued client events, such as error callbacks, and
            // returns how many it served; the loop stops when none are left.
            while (_producer.Poll(TimeSpan.Zero) > 0)
            {
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ex,"Error pulling producer");
        }
    }
}
