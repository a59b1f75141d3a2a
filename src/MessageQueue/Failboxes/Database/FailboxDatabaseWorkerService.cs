/*
 * Stores failed envelopes as Failbox rows through a repository and serves them back for retries.
 * AddAsync logs the failure, returns false if the envelope id is already stored, and otherwise
 * adds a new Failbox carrying the exception. Adds and removals only reach storage when CommitAsync
 * calls SaveChangesAsync on the unit of work, so callers change rows first and then commit. The
 * retry, wait-time and count queries pass straight through to the repository.
 */
using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.Models;
using Microsoft.Extensions.Options;
using Serilog;
using Serilog.Events;

namespace Weltetor.Wildcat.Shared.MessageQueue.Failboxes.Database;

public class FailboxDatabaseWorkerService : IFailboxService
{
    private readonly IFailboxRepository _failboxRepository;
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger _logger;
    private readonly BackgroundJobSettings? _backgroundJobSettings;

    public FailboxDatabaseWorkerService(IFailboxRepository failboxRepository, IUnitOfWork unitOfWork, ILogger logger, IOptions<BackgroundJobSettings>? optionsBackgroundJob)
    {
        _failboxRepository = failboxRepository;
        _unitOfWork = unitOfWork;
        _logger = logger;
        _backgroundJobSettings = optionsBackgroundJob?.Value;
    }

    public async Task<bool> AddAsync(Exception ex, IEnvelope envelope, CancellationToken cancellationToken)
    {
        // A SlowConsumerException is logged at Information without the exception or the envelope
        // data. Every other exception follows the level rules below.
        if (ex is SlowConsumerException)
        {
            _logger.Information("Putting slow envelope: {EnvelopeId} to failbox to be processed by the failbox service", envelope.Id);
        }
        else
        {
            var logLevel = LogEventLevel.Error;
            
            if(ex is LockedException || ex is OperationCanceledException)
                logLevel = LogEventLevel.Warning;

            // This uses the same lookup as the background-worker failbox: match on envelope
            // TypeName, then on the exception's simple type name, applied only when LogLevel has a
            // value. Missing options leave Error or Warning.
            var typeOverride = _backgroundJobSettings?.Overrides?.FirstOrDefault(i => i.TypeName == envelope.TypeName);

            if (typeOverride is not null && typeOverride.Exceptions.TryGetValue(ex.GetType().Name, out var exceptionOverride) && exceptionOverride.LogLevel.HasValue)
            {
                logLevel = exceptionOverride.LogLevel.Value;
            }

            _logger.Write(logLevel, ex, "Putting envelope: {EnvelopeId} to failbox to be processed by the failbox service with data {EnvelopeData}",
                envelope.Id, envelope.ToJson());
        }

        // The duplicate check runs after logging, so a repeated envelope is still logged. The
        // existing row keeps its exception and tries unchanged, and false tells the caller nothing
        // was added.
        var failbox = await _failboxRepository.GetByIdAsync(envelope.Id, cancellationToken);

        if (failbox is not null)
        {
            return false;
        }

        failbox = new Failbox(envelope);
        // The exception is stored before Add, so the new row carries its error from the start.
        failbox.SetException(ex);

        _failboxRepository.Add(failbox);

        return true;
    }

    public Task<IReadOnlyCollection<Failbox>> GetNextRetryFailuresAsync(CancellationToken cancellationToken)
    {
        // The fixed argument 10 is passed to the repository on every call.
        return _failboxRepository.GetNextRetryFailuresAsync(10, cancellationToken);
    }

    public async Task RemoveFailboxAsync(Failbox failbox, CancellationToken cancellationToken)
    {
        // Removal is only tracked here, like Add, and is applied on CommitAsync.
        await Task.CompletedTask;

        _failboxRepository.Remove(failbox);
    }

    public async Task CommitAsync(CancellationToken cancellationToken)
    {
        await _unitOfWork.SaveChangesAsync(cancellationToken);
    }
    
    public Task<TimeSpan> GetTimeUntilNextAsync(CancellationToken cancellationToken)
    {
        return _failboxRepository.GetTimeUntilNextAsync(cancellationToken);
    }

    public Task<long> GetFailboxCountAsync(CancellationToken cancellationToken)
    {
        return _failboxRepository.GetLongCountAsync(cancellationToken);
    }
}
