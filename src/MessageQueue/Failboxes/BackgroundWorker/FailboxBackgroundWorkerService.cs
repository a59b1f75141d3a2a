/*
 * Implements the failbox contract by handing each failed envelope to a background worker queue
 * instead of storing it. AddAsync picks a log level, logs the envelope and builds a consume job
 * context through the consumer service. It then queues a delegate that runs
 * MessageQueueBackgroundJobService.BackgroundMessageQueueConsumer with that context. CommitAsync
 * calls Send on the queue. Nothing is kept, so the four retry, removal, timing and count members
 * throw NotSupportedException.
 */
using Weltetor.Wildcat.Shared.BackgroundWorkers;
using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.MessageQueue.Failboxes.Database;
using Weltetor.Wildcat.Shared.MessageQueue.Services;
using Weltetor.Wildcat.Shared.Models;
using Microsoft.Extensions.Options;
using Serilog;
using Serilog.Events;

namespace Weltetor.Wildcat.Shared.MessageQueue.Failboxes.BackgroundWorker;

public class FailboxBackgroundWorkerService : IFailboxService
{
    private readonly IBackgroundWorkerQueue _backgroundWorkerQueue;
    private readonly MessageQueueBackgroundJobService _messageQueueBackgroundJobService;
    private readonly IMessageQueueConsumerService _messageQueueConsumerService;
    private readonly BackgroundJobSettings _backgroundJobSettings;
    private readonly ILogger _logger;

    public FailboxBackgroundWorkerService(IBackgroundWorkerQueue backgroundWorkerQueue,
        MessageQueueBackgroundJobService messageQueueBackgroundJobService, IOptions<BackgroundJobSettings> backgroundJobSettings,
        IMessageQueueConsumerService messageQueueConsumerService, ILogger logger)
    {
        _backgroundWorkerQueue = backgroundWorkerQueue ?? throw new ArgumentNullException(nameof(backgroundWorkerQueue));
        _messageQueueBackgroundJobService = messageQueueBackgroundJobService;
        _messageQueueConsumerService = messageQueueConsumerService;
        _backgroundJobSettings = backgroundJobSettings.Value;
        _logger = logger;
    }

    public async Task<bool> AddAsync(Exception ex, IEnvelope envelope, CancellationToken cancellationToken)
    {
        var logLevel = LogEventLevel.Error;
            
        // Errors log as Error by default. LockedException and OperationCanceledException drop to
        // Warning, and because of `is` so does TaskCanceledException.
        if(ex is LockedException || ex is OperationCanceledException)
            logLevel = LogEventLevel.Warning;

        // An override is found by the envelope's TypeName and then by the exception's simple type
        // name, without its namespace. Only an entry with a LogLevel value replaces the level
        // chosen above. Example: an entry for LockedException set to Information logs a lock at
        // Information instead of Warning. Null settings or overrides leave the default level.
        var typeOverride = _backgroundJobSettings?.Overrides?.FirstOrDefault(i => i.TypeName == envelope.TypeName);

        if (typeOverride is not null && typeOverride.Exceptions.TryGetValue(ex.GetType().Name, out var exceptionOverride) && exceptionOverride.LogLevel.HasValue)
        {
            logLevel = exceptionOverride.LogLevel.Value;
        }

        _logger.Write(logLevel, ex, "Putting envelope: {EnvelopeId} to failbox to be processed by the failbox background worker service with data {EnvelopeData}",
            envelope.Id, envelope.ToJson());
        
        // The context is built before queueing, so the queued delegate captures only the context
        // and the token, not the envelope.
        var consumeJobContext = _messageQueueConsumerService.BuildMessageConsumeJobContext(envelope);
        
        // Queue receives a delegate rather than a running task, and the job gets the same
        // cancellation token given to AddAsync. True is returned for every envelope, because this
        // path has no duplicate check.
        await _backgroundWorkerQueue.Queue(() => _messageQueueBackgroundJobService.BackgroundMessageQueueConsumer(consumeJobContext, cancellationToken), cancellationToken);

        return true;
    }

    public async Task CommitAsync(CancellationToken cancellationToken)
    {
        await _backgroundWorkerQueue.Send(cancellationToken);
    }

    #region Not Supported

    /// <summary>
    /// These members serve a stored failbox. The registration extension leaves FailboxHostedService
    /// out for this implementation because they throw.
    /// </summary>
    public Task<IReadOnlyCollection<Failbox>> GetNextRetryFailuresAsync(CancellationToken cancellationToken)
    {
        throw new NotSupportedException();
    }

    public Task RemoveFailboxAsync(Failbox failbox, CancellationToken cancellationToken)
    {
        throw new NotSupportedException();
    }

    public Task<TimeSpan> GetTimeUntilNextAsync(CancellationToken cancellationToken)
    {
        throw new NotSupportedException();
    }

    public Task<long> GetFailboxCountAsync(CancellationToken cancellationToken)
    {
        throw new NotSupportedException();
    }

    #endregion
}
