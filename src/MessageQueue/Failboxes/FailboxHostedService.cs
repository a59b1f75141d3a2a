/*
 * Runs a background loop that, while holding a shared lock, pulls failed message envelopes due for
 * retry. Each envelope is either discarded because it is older than a configured age or handed
 * back to the message queue consumer, and the outcome is recorded on the failbox. StartAsync
 * launches ProcessAsync without awaiting it, StopAsync cancels the owned token source and awaits
 * the loop, and Dispose cancels and disposes that source. Each pass creates a DI scope, tries the
 * lock, works through the batch in nested per-envelope scopes, commits after each envelope, and
 * then idles at least five seconds. Settings come from BackgroundJobSettings, with built-in
 * defaults when missing or invalid, and per-type overrides can change the delete age and exception
 * log levels.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.MessageQueue.Failboxes.Database;
using Weltetor.Wildcat.Shared.MessageQueue.Services;
using Weltetor.Wildcat.Shared.Metrics;
using Weltetor.Wildcat.Shared.Models;
using Weltetor.Wildcat.Shared.Services;
using Weltetor.Wildcat.Shared.Services.Locking;
using Weltetor.Wildcat.Shared.Services.Threads;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Serilog;
using Serilog.Context;
using Serilog.Events;

namespace Weltetor.Wildcat.Shared.MessageQueue.Failboxes;

/// <summary>
/// Hosted service that processes failed message queue envelopes from the failbox.
/// Acquires an exclusive lock, polls for retry-eligible failboxes, and delegates
/// each envelope to <see cref="IMessageQueueConsumerService"/> for reprocessing.
/// </summary>
public class FailboxHostedService : IHostedService, IDisposable
{
    /// <summary>
    /// Gauge name, initialized in StartAsync before the loop's first Set call and updated after
    /// each processed batch with the total failbox count.
    /// </summary>
    private const string _currentFailboxCount = "current_failbox_count";
    /// <summary>
    /// The only token ProcessAsync observes; the tokens passed to StartAsync and StopAsync are not
    /// linked to it.
    /// </summary>
    private readonly CancellationTokenSource _cancellationTokenSource;
    private readonly ILogger _logger;
    private readonly IServiceProvider _serviceProvider;
    private readonly IMetricsManager _metricsManager;
    private readonly KafkaClientSettings? _kafkaClientSettings;
    /// <summary>
    /// Never null after construction, because GetFailboxSettings substitutes defaults, so later
    /// reads of DeleteOlderThan and ShareLockId need no checks.
    /// </summary>
    private readonly BackgroundJobSettings _backgroundJobSettings;
    private readonly FailboxIdleObject _failboxIdleObject;
    /// <summary>
    /// Captured once here, so ShouldDeleteFailbox does not see later changes to the minimum log
    /// level.
    /// </summary>
    private readonly bool _willLogDebug;
    /// <summary>
    /// The running loop; it stays null until StartAsync runs.
    /// </summary>
    private Task? _task;
    /// <summary>
    /// Makes the dispose body run at most once.
    /// </summary>
    private bool _disposedValue;

    /// <summary>
    /// Initializes a new instance of the <see cref="FailboxHostedService"/> class.
    /// </summary>
    /// <param name="logger">The logger.</param>
    /// <param name="serviceProvider">The service provider for creating scoped dependencies.</param>
    /// <param name="optionsKafka">The Kafka client settings.</param>
    /// <param name="optionsBackgroundJob">The failbox background job settings.</param>
    /// <param name="metricsManager">The metrics manager.</param>
    /// <param name="failboxIdleObject">The idle object used to control processing frequency.</param>
    public FailboxHostedService(
        ILogger logger,
        IServiceProvider serviceProvider,
        IOptions<KafkaClientSettings>? optionsKafka,
        IOptions<BackgroundJobSettings>? optionsBackgroundJob,
        IMetricsManager metricsManager,
        FailboxIdleObject failboxIdleObject)
    {
        _cancellationTokenSource = new CancellationTokenSource();
        _logger = logger;
        _serviceProvider = serviceProvider;
        _metricsManager = metricsManager;
        _kafkaClientSettings = optionsKafka?.Value;
        _backgroundJobSettings = GetFailboxSettings(optionsBackgroundJob);
        _failboxIdleObject = failboxIdleObject;
        _willLogDebug = _logger.IsEnabled(LogEventLevel.Debug);
    }

    /// <inheritdoc cref="IHostedService.StartAsync(CancellationToken)"/>
    public Task StartAsync(CancellationToken cancellationToken)
    {
        _logger.Information("Starting FailboxHostedService");
        _metricsManager.InitializeGauge(_currentFailboxCount, "Number of failboxes currently in progress.");
        // The loop is started but not awaited, so host startup returns at once; the task is kept
        // for StopAsync.
        _task = ProcessAsync(_cancellationTokenSource.Token);
        return Task.CompletedTask;
    }

    /// <inheritdoc cref="IHostedService.StopAsync(CancellationToken)" />
    public async Task StopAsync(CancellationToken cancellationToken)
    {
        _logger.Information("Stopping FailboxHostedService");
        // Cancelling ends the loop at its next condition check or at any awaited call that honours
        // the token.
        if (!_cancellationTokenSource.IsCancellationRequested)
            _cancellationTokenSource.Cancel();
        // Waits for the current pass to finish or break out. This wait is not bounded by the
        // cancellationToken parameter, which is unused.
        if (_task is not null)
            await _task.ConfigureAwait(false);
    }

    /// <inheritdoc cref="IDisposable.Dispose()" />
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The disposing flag is not consulted; cancellation and disposal of the token source run
    /// either way.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        _logger.Information("Disposing FailboxHostedService");
        if (!_disposedValue)
        {
            // Set before cancelling so a second Dispose call skips the body.
            _disposedValue = true;
            if (!_cancellationTokenSource.IsCancellationRequested)
                _cancellationTokenSource.Cancel();

            _cancellationTokenSource.Dispose();
        }
    }

    /// <summary>
    /// Loops until cancellation. An exception anywhere in a pass is caught below, and because Idle
    /// sits inside the try, that pass skips the idle wait and the next one starts at once. A
    /// cancellation during Idle is logged as a warning, and the loop condition then ends the loop.
    /// </summary>
    private async Task ProcessAsync(CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            try
            {
                // One scope per pass, disposed after the idle wait, so the lock manager and
                // failbox service live for the whole pass.
                using var serviceScope = _serviceProvider.CreateScope();
                // Default wait, used as is when the lock is not acquired, so instances without the
                // lock retry every five seconds.
                var idleTime = TimeSpan.FromSeconds(5);
                // Only the holder of ShareLockId processes failboxes in a pass. The others skip
                // straight to the finally and the idle wait.
                var failboxLock = await serviceScope.ServiceProvider.GetService<ILockManager>()!
                    .TryLockAsync(_backgroundJobSettings.ShareLockId, cancellationToken);

                try
                {
                    if (failboxLock.Successful)
                    {
                        var threadLanguageService = serviceScope.ServiceProvider.GetService<IThreadLanguageService>()!;
                        var failboxService = serviceScope.ServiceProvider.GetService<IFailboxService>()!;

                        var failures = await failboxService.GetNextRetryFailuresAsync(cancellationToken);

                        // Captured once, so every envelope in the batch is aged against the same
                        // instant.
                        var utcNow = DateTime.UtcNow;

                        foreach (var envelope in failures)
                        {
                            // An envelope without a correlation id gets a fresh one, so its log
                            // lines can still be grouped.
                            var correlationId = envelope.XCorrelationId ?? Guid.NewGuid();

                            // A nested scope gives each envelope its own consumer and correlation
                            // id provider. The pushed properties are attached to every log event
                            // written inside the block, including those from the consumer.
                            using (var envelopeScope = serviceScope.ServiceProvider.CreateScope())
                            using (LogContext.PushProperty("XCorrelationId", correlationId))
                            using (LogContext.PushProperty("FailboxId", envelope.Id))
                            using (LogContext.PushProperty("FailboxTries", envelope.Tries))
                            using (LogContext.PushProperty("FailboxOriginalTime", envelope.OriginalTime))
                            using (LogContext.PushProperty("FailboxShareLockId", _backgroundJobSettings.ShareLockId))
                            {
                                // Culture and correlation id are set before handling so the
                                // consumer's work runs in the envelope's context.
                                threadLanguageService.SetThreadLanguage(envelope.Culture);
                                envelopeScope.ServiceProvider
                                    .GetService<IXCorrelationIdProvider>()!
                                    .SetCorrelationId(correlationId);

                                // Expired envelopes are removed without attempting to handle them.
                                if (ShouldDeleteFailbox(envelope, utcNow))
                                {
                                    await failboxService.RemoveFailboxAsync(envelope, cancellationToken);
                                }
                                else
                                {
                                    var stopwatch = Stopwatch.StartNew();
                                    var messageQueueConsumerService = envelopeScope.ServiceProvider.GetService<IMessageQueueConsumerService>()!;

                                    try
                                    {
                                        // A false result is only logged as a warning; the envelope
                                        // is still removed below and is not retried.
                                        if (!await messageQueueConsumerService.Handle(envelope, cancellationToken))
                                            _logger.Warning("Process failbox envelope from topic {Topic} with type {Type} and event {Event} was not handled.",
                                                envelope.Topic, envelope.TypeName, envelope.Type.ToString());
                                        else if (_logger.IsEnabled(LogEventLevel.Information))
                                            _logger.Information("Processed failbox envelope from topic {Topic} with type {Type} and event {Event} in {Elapsed}.",
                                                envelope.Topic, envelope.TypeName, envelope.Type.ToString(), stopwatch.Elapsed);

                                        // Reached only when Handle returns without throwing,
                                        // whatever it returned.
                                        await failboxService.RemoveFailboxAsync(envelope, cancellationToken);
                                    }
                                    catch (Exception exception)
                                    {
                                        // The cancel test and the custom-exception checks use the
                                        // relevant exception, while the Warning test and override
                                        // lookups below use the thrown exception's own type.
                                        var relevantException = exception.GetRelevantException();
                                        // During shutdown, break leaves the foreach, so this
                                        // envelope's tries and exception are not updated and its
                                        // CommitAsync is skipped.
                                        if (relevantException.IsCancel() && cancellationToken.IsCancellationRequested)
                                            break;

                                        var willRetry = true;
                                        var exceptionLogLevel = LogEventLevel.Error;
                                        // Lock conflicts and cancellations outside shutdown
                                        // default to Warning, but an override below can still
                                        // replace that level.
                                        if (exception is LockedException or OperationCanceledException)
                                        {
                                            exceptionLogLevel = LogEventLevel.Warning;
                                        }

                                        if (relevantException is CustomException customException)
                                        {
                                            // A version mismatch is never retried, and overrides
                                            // are ignored here. For example, received 7 against
                                            // expected 5 logs Error, while received 3 against
                                            // expected 5, or equal versions, log Warning.
                                            if (customException is VersionException versionException)
                                            {
                                                if (versionException.ReceivedVersion > versionException.ExpectedVersion)
                                                    _logger.Error("Process failbox envelope from topic {Topic} with type {Type} and event {Event} and with version {ReceivedVersion} is higher than expected {ExpectedVersion}.",
                                                        envelope.Topic, envelope.TypeName, envelope.Type.ToString(), versionException.ReceivedVersion.ToString(), versionException.ExpectedVersion.ToString());
                                                else
                                                    _logger.Warning("Process failbox envelope from topic {Topic} with type {Type} and event {Event} and with version {ReceivedVersion} is lower than expected {ExpectedVersion}.",
                                                        envelope.Topic, envelope.TypeName, envelope.Type.ToString(), versionException.ReceivedVersion.ToString(), versionException.ExpectedVersion.ToString());

                                                willRetry = false;
                                            }
                                            else
                                            {
                                                // The first override whose TypeName matches is used.
                                                // Unlike ShouldDeleteFailbox, it need not pass
                                                // IsValid.
                                                var overrideInBackgroundJobSettings = _backgroundJobSettings
                                                    ?.Overrides
                                                    ?.FirstOrDefault(i => i.TypeName == envelope.TypeName);

                                                // Exceptions is keyed by the short type name. For
                                                // example, an entry for LockedException with
                                                // LogLevel Debug turns the default Warning into
                                                // Debug.
                                                if (overrideInBackgroundJobSettings != null
                                                    && overrideInBackgroundJobSettings.Exceptions.TryGetValue(exception.GetType().Name, out var exceptionOverride)
                                                    && exceptionOverride.LogLevel.HasValue)
                                                {
                                                    exceptionLogLevel = exceptionOverride.LogLevel.Value;
                                                }

                                                _logger.Write(exceptionLogLevel, relevantException, "Error while processing failbox envelope from topic {Topic} with type {Type} and event {Event} threw an exception.", 
                                                    envelope.Topic, envelope.TypeName, envelope.Type.ToString());
                                            }
                                        }
                                        else
                                        {
                                            // Same override lookup as the custom-exception branch,
                                            // but logged with the Unexpected message.
                                            var overrideInBackgroundJobSettings = _backgroundJobSettings
                                                ?.Overrides
                                                ?.FirstOrDefault(i => i.TypeName == envelope.TypeName);

                                            if (overrideInBackgroundJobSettings != null
                                                && overrideInBackgroundJobSettings.Exceptions.TryGetValue(exception.GetType().Name, out var exceptionOverride)
                                                && exceptionOverride.LogLevel.HasValue)
                                            {
                                                exceptionLogLevel = exceptionOverride.LogLevel.Value;
                                            }

                                            _logger.Write(exceptionLogLevel, relevantException, "Unexpected error while processing failbox envelope from topic {Topic} with type {Type} and event {Event} threw an exception.", 
                                                envelope.Topic, envelope.TypeName, envelope.Type.ToString());
                                        }

                                        // Every path except a version mismatch keeps the envelope
                                        // for a later retry.
                                        if (willRetry)
                                        {
                                            // The exception and the incremented try count are
                                            // recorded on the envelope before the CommitAsync
                                            // below.
                                            envelope.SetException(exception);
                                            envelope.IncreaseTries();
                                        }
                                        else
                                        {
                                            _logger.Information("Failbox does not need to try again, will delete.");
                                            // Only version mismatches reach this path.
                                            await failboxService.RemoveFailboxAsync(envelope, cancellationToken);
                                        }
                                    }
                                }
                            }

                            // Runs once per envelope for every outcome except the shutdown break,
                            // so finished envelopes are committed before the next one starts.
                            await failboxService.CommitAsync(cancellationToken);
                        }

                        // Counts all failboxes after the batch, not only those in it.
                        _metricsManager.Set(_currentFailboxCount, await failboxService.GetFailboxCountAsync(cancellationToken));

                        var timeUntilNext = await failboxService.GetTimeUntilNextAsync(cancellationToken);

                        // Sleeps until the next retry is due but never less than five seconds. For
                        // example, 2 seconds or a negative span becomes 5 seconds, while 40
                        // seconds stays 40.
                        idleTime = timeUntilNext;
                        if (idleTime < TimeSpan.FromSeconds(5))
                            idleTime = TimeSpan.FromSeconds(5);
                    }
                }
                finally
                {
                    // The lock is released before idling so another instance can take it during
                    // the wait.
                    if (failboxLock != null)
                        await failboxLock.DisposeAsync();
                }

                await _failboxIdleObject.Idle(idleTime, cancellationToken);
            }
            catch (Exception exception)
            {
                // Errors outside envelope handling, such as lock, fetch, commit or count failures,
                // land here, and the loop then continues.
                var exceptionLogLevel = LogEventLevel.Error;

                // Cancellation, lock conflicts and bad requests are logged as warnings; everything
                // else as errors.
                if (exception is OperationCanceledException or LockedException or BadRequestException)
                {
                    exceptionLogLevel = LogEventLevel.Warning;
                }

                // The class name is the whole message template, so the exception carries the
                // detail.
                _logger.Write(exceptionLogLevel, exception, nameof(FailboxHostedService));
            }
        }
    }

    /// <summary>
    /// Missing options, a missing value, or a value failing IsValid all yield the defaults. The
    /// defaults set no overrides, so no per-type rules apply.
    /// </summary>
    private BackgroundJobSettings GetFailboxSettings(IOptions<BackgroundJobSettings>? optionsFailbox)
    {
        if (optionsFailbox is null || optionsFailbox.Value is null || !optionsFailbox.Value.IsValid())
        {
            // The fixed ShareLockId means every instance running on defaults contends for the same
            // lock.
            return new BackgroundJobSettings
            {
                DeleteOlderThan = TimeSpan.FromDays(30),
                ShareLockId = Guid.Parse("07c19543-79c7-45c3-a591-b680db9ec4d2"),
            };
        }
        else
            return optionsFailbox!.Value;
    }

    /// <summary>
    /// The first override for the type that passes IsValid replaces the default age entirely. For
    /// example, with 30 days, an envelope whose OriginalTime is 31 days before utcNow is deleted
    /// and one at 29 days is kept. The comparison is strict, so exactly 30 days is kept.
    /// </summary>
    private bool ShouldDeleteFailbox(Database.Failbox failbox, DateTime utcNow)
    {
        var willDelete = false;
        var overrideInBackgroundJobSettings = _backgroundJobSettings
            ?.Overrides
            ?.FirstOrDefault(i => i.TypeName == failbox.TypeName && i.IsValid());

        if (overrideInBackgroundJobSettings is not null)
        {
            // Logged whenever a valid override exists, whether or not the envelope is deleted.
            if (_willLogDebug)
                _logger.Debug("A valid override setting for deletion is found for type {FailboxTypeName}, configured to delete order than: {FailboxDeleteOrderThan}.",
                    failbox.TypeName, overrideInBackgroundJobSettings.DeleteOlderThan);

            if (failbox.OriginalTime < (utcNow - overrideInBackgroundJobSettings.DeleteOlderThan))
                willDelete = true;
        }
        else
        {
            if (failbox.OriginalTime < (utcNow - _backgroundJobSettings.DeleteOlderThan))
            {
                // In the default case the debug line is written only when the envelope is being
                // deleted.
                if (_willLogDebug)
                    _logger.Debug("Using default failbox settings {FailboxDeleteOrderThan}.", _backgroundJobSettings.DeleteOlderThan);

                willDelete = true;
            }
        }

        if (willDelete)
        {
            _logger.Information("Failbox is marked for deletion.");
            return true;
        }

        return false;
    }
}
