/*
 * Decides, per envelope type name, whether consumed messages should go to background jobs, and
 * runs those jobs. The decision lives in a shared cache hash named ConsumerBackgroundTypes:
 * BlockType and BlockTypeUntil write an entry for a type, and CheckIsBackground reads it, treating
 * "*" as open-ended and an ISO timestamp as an expiry. AddBackgroundJob turns an envelope into a
 * job context and enqueues BackgroundMessageQueueConsumer, which later rebuilds the envelope in
 * its own DI scope, restores correlation id, log properties and thread language, and passes it to
 * the consumer service.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Services;

using System.ComponentModel;
using System.Globalization;
using System.Threading;
using Serilog;
using Serilog.Context;
using Serilog.Events;
using Weltetor.Wildcat.Shared.BackgroundWorkers;
using Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;
using Weltetor.Wildcat.Shared.Services;
using Weltetor.Wildcat.Shared.Services.Threads;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using System.Diagnostics;

public class MessageQueueBackgroundJobService
{
    private readonly ICacheDatabase _cacheDatabase;
    private readonly IServiceProvider _serviceProvider;
    private readonly IBackgroundWorker _backgroundWorker;
    private readonly IMessageQueueConsumerService _messageQueueConsumerService;
    private readonly KafkaClientSettings _kafkaClientSettings;
    private readonly ILogger _logger;
    /// <summary>
    /// Read once in the constructor, so a log level changed later does not switch the debug
    /// messages below on or off.
    /// </summary>
    private readonly bool _willLogDebug;

    public MessageQueueBackgroundJobService(
        ICacheDatabase cacheDatabase,
        IServiceProvider serviceProvider,
        IOptions<KafkaClientSettings> kafkaClientSettings,
        IBackgroundWorker backgroundWorker,
        IMessageQueueConsumerService messageQueueConsumerService,
        ILogger logger)
    {
        _cacheDatabase = cacheDatabase;
        _serviceProvider = serviceProvider;
        _backgroundWorker = backgroundWorker;
        _messageQueueConsumerService = messageQueueConsumerService;
        _kafkaClientSettings = kafkaClientSettings.Value;
        _logger = logger;
        _willLogDebug = _logger.IsEnabled(LogEventLevel.Debug);
    }

    public virtual async Task<bool> CheckIsBackground(IEnvelope envelope, CancellationToken cancellationToken)
    {
        // Without these dependencies nothing is checked and every envelope counts as not
        // background.
        if (_serviceProvider is null || _cacheDatabase is null)
        {
            return false;
        }

        if (_willLogDebug)
        {
            _logger.Debug("Checking if type {TypeName} is in ConsumerBackgroundTypes", envelope.TypeName);
        }

        // The hash name must match the one used by BlockType and BlockTypeUntil, since they write
        // the entries read here.
        var types = _cacheDatabase.GetHashSet("ConsumerBackgroundTypes", null);

        var hashValue = await types.GetValueAsync(envelope.TypeName);

        if (string.IsNullOrEmpty(hashValue))
        {
            return false;
        }

        // "*" is written by BlockTypeUntil with no date and is never removed by this method, so
        // the type stays background until overwritten.
        if (hashValue == "*")
        {
            return true;
        }

        // The value is the "O" round-trip string written by the block methods; for example, an
        // entry ten minutes ahead of UtcNow returns true until that moment passes.
        if (DateTime.TryParse(hashValue, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var dateTime) && DateTime.UtcNow < dateTime)
        {
            return true;
        }

        // Reached for expired or unparsable values; removing the entry makes later checks for this
        // type hit the empty case.
        await types.RemoveAsync(envelope.TypeName);

        return false;
    }

    public virtual async Task BlockType(string type, CancellationToken cancellationToken)
    {
        if (_serviceProvider is null || _cacheDatabase is null)
        {
            return;
        }

        if (_willLogDebug)
        {
            _logger.Debug("Blocking type {Type} in ConsumerBackgroundTypes", type);
        }

        var types = _cacheDatabase.GetHashSet("ConsumerBackgroundTypes", null);

        // Writes an expiry ConsumerBlockType after now in the "O" format, which CheckIsBackground
        // parses back with the invariant culture.
        await types.SetValueAsync(type, (DateTime.UtcNow + MessageQueueConsumerHostedService.ConsumerBlockType).ToString("O"), true);
    }

    public virtual async Task BlockTypeUntil(string type, DateTime? dateTime, CancellationToken cancellationToken)
    {
        if (_serviceProvider is null || _cacheDatabase is null)
        {
            return;
        }

        if (_willLogDebug)
        {
            _logger.Debug("Blocking type {Type} in ConsumerBackgroundTypes until {DateTime}", type, dateTime);
        }

        var types = _cacheDatabase.GetHashSet("ConsumerBackgroundTypes", null);

        // A null date means an open-ended block, stored as the "*" marker.
        if (!dateTime.HasValue)
        {
            await types.SetValueAsync(type, "*", true);
        }
        else
        {
            await types.SetValueAsync(type, dateTime.Value.ToString("O"), true);
        }
    }

    [DisplayName("Message Queue Consumer")]
    public async Task BackgroundMessageQueueConsumer(IMessageConsumeJobContext consumeJobContext, CancellationToken cancellationToken)
    {
        // Disposed when the method returns, so the services resolved from it live for this one job
        // only.
        using var scope = _serviceProvider.CreateScope();

        var xCorrelationIdProvider = scope.ServiceProvider.GetService<IXCorrelationIdProvider>();
        var messageQueueConsumerService = scope.ServiceProvider.GetService<IMessageQueueConsumerService>();
        var threadLanguageService = scope.ServiceProvider.GetService<IThreadLanguageService>();

        var logger = scope.ServiceProvider.GetService<ILogger>().ForContext<MessageQueueBackgroundJobService>();

        if (consumeJobContext.CorrelationId.HasValue)
        {
            // Set before the handler runs so code inside it sees the same correlation id as the
            // message that created the job.
            xCorrelationIdProvider.SetCorrelationId(consumeJobContext.CorrelationId.Value);
        }

        var envelope = consumeJobContext.GetEnvelope(_kafkaClientSettings.TopicPrefix);

        // These properties stay pushed until the method returns and are attached to every log
        // event written during handling.
        using var isBackgroundJobProperty = LogContext.PushProperty("IsBackgroundJob", true);
        using var correlationIdProperty = LogContext.PushProperty("XCorrelationId", consumeJobContext.CorrelationId);
        using var envelopeTopicProperty = LogContext.PushProperty("EnvelopeTopic", envelope.Topic);
        using var envelopeTypeProperty = LogContext.PushProperty("EnvelopeType", envelope.Type);
        using var envelopeEventProperty = LogContext.PushProperty("EnvelopeEvent", envelope.Type.ToString());
        using var envelopeVersionProperty = LogContext.PushProperty("EnvelopeVersion", envelope.Version?.ToString());
        using var envelopeOriginalTimeProperty = LogContext.PushProperty("EnvelopeOriginalTime", envelope.OriginalTime);

        // Set before Handle so culture-dependent work in the handler follows the envelope's
        // culture.
        threadLanguageService.SetThreadLanguage(envelope.Culture);

        // Started just before Handle, so Elapsed measures only the handling, not scope or context
        // setup.
        var stopwatch = Stopwatch.StartNew();

        var result = await messageQueueConsumerService.Handle(envelope, cancellationToken);

        // A false result is only logged as a warning; no exception is thrown and the success log
        // is skipped.
        if (!result)
        {
            logger.Warning("Envelope from topic {EnvelopeTopic} with type {EnvelopeType} and event {EnvelopeEvent} and version {EnvelopeVersion} was not handled", envelope.Topic, envelope.TypeName, envelope.Type.ToString(), envelope.Version?.ToString());
            return;
        }

        if (logger.IsEnabled(LogEventLevel.Information))
        {
            logger.Information("Consumed message from topic {EnvelopeTopic} with type {EnvelopeType} and event {EnvelopeEvent} and version {EnvelopeVersion} in {Elapsed}", envelope.Topic, envelope.TypeName, envelope.Type.ToString(), envelope.Version?.ToString(), stopwatch.Elapsed);
        }
    }

    public virtual Task AddBackgroundJob(IEnvelope envelope, CancellationToken cancellationToken)
    {
        // The job context is built now, with the injected consumer service, and captured by the
        // lambda below; the envelope is rebuilt from it when the job runs.
        var consumeJobContext = _messageQueueConsumerService.BuildMessageConsumeJobContext(envelope);

        // Only enqueues the call; the returned task completes without waiting for the job to run.
        _backgroundWorker.Enqueue(() => BackgroundMessageQueueConsumer(consumeJobContext, cancellationToken));

        return Task.CompletedTask;
    }
}
