/*
 * Wraps the Kafka producer to send envelope batches, guarding against empty input and a disabled
 * setting and turning cancellation into a null result. The producer id also serves as LockId, and
 * the options-based constructor takes it from the settings.
 */
using Weltetor.Wildcat.Shared.Metrics;
using Microsoft.Extensions.Options;
using Serilog;
using System;
using System.Threading;
using System.Threading.Tasks;

#nullable disable
namespace Weltetor.Wildcat.Shared.MessageQueue.Clients;

public class Producer : IProducer, IDisposable
{
  private readonly ILogger _logger;
  private readonly KafkaClientSettings _settings;
  private readonly Kafka.Clients.Producer _producer;

  public Producer(ILogger logger, IOptions<KafkaClientSettings> kafkaClientSettings, IMetricsManager metricsManager)
    : this(logger, kafkaClientSettings.Value, kafkaClientSettings.Value.ProducerId, metricsManager)
  {
  }

  public Producer(
    ILogger logger,
    KafkaClientSettings kafkaClientSettings,
    Guid producerId,
    IMetricsManager metricsManager)
  {
    this._logger = logger;
    this._settings = kafkaClientSettings;
    this.ProducerId = producerId;
    this.TopicPrefix = kafkaClientSettings.TopicPrefix;
    this._producer = new Kafka.Clients.Producer(this._settings, this._logger, this.ProducerId, metricsManager);
  }

  public Guid ProducerId { get; }

  public string TopicPrefix { get; }

  public Guid LockId => this.ProducerId;

  public async Task<IMessageQueueResult> Produce(
    IMessageQueueBatch envelopeBatch,
    CancellationToken cancellationToken)
  {
    // A null or empty batch returns null before the enabled check, so an empty batch never fails
    // even when Kafka is disabled.
    if (envelopeBatch == null || !envelopeBatch.Any)
      return null;
    if (!this._settings.GetIsEnabled())
      throw new InvalidOperationException("Kafka is disabled.");
    try
    {
      return await this._producer.EnqueueBatch(envelopeBatch, cancellationToken);
    }
    catch (Exception exception)
    {
      // Cancellation is logged as a warning and returns null, so callers must expect null here as
      // well as for empty batches. Any other failure is logged as fatal and rethrown.
      if (exception is TaskCanceledException || exception is OperationCanceledException)
      {
        this._logger?.Warning(exception, "Producer was cancelled");
        return null;
      }
      this._logger?.Fatal(exception, "Producer threw exception");
      throw;
    }
  }

  public void Dispose()
  {
    this.Dispose(true);
    GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing)
  {
    if (!disposing)
      return;
    this._producer?.Dispose();
  }
}
