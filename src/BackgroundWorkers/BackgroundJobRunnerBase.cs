/*
 * Decides the Serilog level for failures in background jobs and integration events, then writes
 * the log entry. The level depends on the exception kind, on per-name overrides in the settings,
 * and on the current retry attempt. A derived runner calls SetJobAttempt first, in the same async
 * flow, so that AdjustLevelForAttempt can read the async-local attempt record. HandleError returns
 * early for cancellation and four known exception kinds. Otherwise it unwraps Hangfire's
 * JobPerformanceException, applies any override for the job name, and then forces Warning for
 * expected failures, so the forced Warning wins over a configured level.
 * HandleIntegrationEventException runs the same two steps in the opposite order, so an override
 * wins there.
 */
using System.Data.Common;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Weltetor.Wildcat.Shared.Events.IntegrationEvents;
using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.Models;
using Hangfire.Server;
using Serilog;
using Serilog.Events;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers;

public abstract class BackgroundJobRunnerBase
{
    /// <summary>
    /// AsyncLocal flows with the async execution context, so concurrent jobs each see their own
    /// attempt. It stays null until SetJobAttempt runs, and then AdjustLevelForAttempt returns
    /// levels unchanged.
    /// </summary>
    private static readonly AsyncLocal<JobAttempt?> _currentJobAttempt = new();

    private readonly ILogger _logger;
    private readonly BackgroundJobSettings? _backgroundJobSettings;

    protected BackgroundJobRunnerBase(ILogger logger, BackgroundJobSettings? backgroundJobSettings)
    {
        _logger = logger;
        _backgroundJobSettings = backgroundJobSettings;
    }

    private sealed class JobAttempt(int retryCount, int maxRetryAttempts)
    {
        public int RetryCount { get; } = retryCount;
        public int MaxRetryAttempts { get; } = maxRetryAttempts;
    }

    /// <summary>
    /// Replaces any earlier value for this async flow. Call it before either handler, or the
    /// attempt-based adjustment is skipped.
    /// </summary>
    protected static void SetJobAttempt(int retryCount, int maxRetryAttempts)
    {
        _currentJobAttempt.Value = new JobAttempt(retryCount, maxRetryAttempts);
    }

    protected void HandleError(string jobName, Exception ex)
    {
        // Cancellation is always logged at plain Warning, with no adjustment for the attempt.
        if (ex is TaskCanceledException or OperationCanceledException)
        {
            _logger.Warning(ex, "{HangfireJob} was cancelled", jobName);
            return;
        }

        if (ex is LockedException lockedEx)
        {
            _logger.Write(AdjustLevelForAttempt(LogEventLevel.Warning),
                ex,
                "{HangfireJob} got locked exception: {@LockedException}",
                jobName,
                new
                {
                    lockedEx.ObjectId,
                    lockedEx.ObjectType,
                    Timeout = lockedEx.Timeout
                });
            return;
        }

        if (ex is BadRequestException badRequestEx)
        {
            // An ExternalAuthorizationException keeps Warning even after retries run out, while
            // other bad requests rise to Error.
            _logger.Write(AdjustLevelForAttempt(LogEventLevel.Warning,
                    raiseOnExhaustion: ex is not ExternalAuthorizationException),
                ex,
                "{HangfireJob} got bad request exception: {@BadRequestException}",
                jobName,
                new
                {
                    ErrorCode = badRequestEx.ErrorCode,
                    AdditionalData = badRequestEx.AdditionalData
                });
            return;
        }

        if (ex is RequestException requestException)
        {
            _logger.Write(AdjustLevelForAttempt(LogEventLevel.Warning),
                ex,
                "{HangfireJob} got request ({ResponseCode}) exception: {@RequestException}",
                jobName,
                requestException.ResponseCode,
                requestException.Data);
            return;
        }

        if (ex is PrintException)
        {
            // Print failures stay at Warning even on the last attempt.
            _logger.Write(AdjustLevelForAttempt(LogEventLevel.Warning, raiseOnExhaustion: false), ex,
                "{HangfireJob} got print exception",
                jobName);
            return;
        }

        // Exception type and message are taken from the unwrapped exception, so overrides and
        // level rules see the job's own failure.
        var relevantException = GetRelevantException(ex);

        var exceptionType = GetExceptionType(ex);

        var logLevel = LogEventLevel.Error;
        // Takes the first override whose TypeName equals the job name, then looks up the short
        // type name of the unwrapped exception. A missing entry or a null LogLevel leaves Error.
        var exceptionOverride = _backgroundJobSettings?
            .Overrides?
            .FirstOrDefault(i => i.TypeName == jobName);
        if (exceptionOverride?.Exceptions
                .TryGetValue(exceptionType.Name,
                    out var exceptionOverrideDetails) == true)
            if (exceptionOverrideDetails.LogLevel != null)
                logLevel = exceptionOverrideDetails.LogLevel.Value;

        // Expected failures are forced to Warning even when an override picked another level. A
        // generic NotFoundException<T> is matched through its generic type definition.
        if (relevantException is LockedException
            or OperationCanceledException
            or BadRequestException
            or IntegrationRetryException
            or NotFoundException
            or PrintException
            || IsDatabaseServerRestart(relevantException)
            || exceptionType is { IsGenericType: true } &&
            exceptionType.GetGenericTypeDefinition() == typeof(NotFoundException<>))
            logLevel = LogEventLevel.Warning;

        // A CustomException changes only the message wording, not the level.
        _logger.Write(
            AdjustLevelForAttempt(logLevel,
                raiseOnExhaustion: relevantException is not PrintException and not ExternalAuthorizationException),
            relevantException,
            relevantException is CustomException
                ? "Error while processing {HangfireJob}."
                : "Unexpected error while processing {HangfireJob}.",
            jobName);
    }

    protected void HandleIntegrationEventException(IIntegrationEvent integrationEvent, Exception ex)
    {
        var relevantException = GetRelevantException(ex);

        var exceptionType = GetExceptionType(ex);

        var logLevel = LogEventLevel.Error;
        if (relevantException is LockedException
            or OperationCanceledException
            or BadRequestException
            or IntegrationRetryException
            or NotFoundException
            or PrintException
            || IsDatabaseServerRestart(relevantException)
            || exceptionType is { IsGenericType: true } &&
            exceptionType.GetGenericTypeDefinition() == typeof(NotFoundException<>))
            logLevel = LogEventLevel.Warning;

        // This runs after the expected-kind check, so a configured level replaces the forced
        // Warning for this event type.
        var exceptionOverride = _backgroundJobSettings?
            .Overrides?
            .FirstOrDefault(i => i.TypeName == integrationEvent.GetType().Name);
        if (exceptionOverride?.Exceptions
                .TryGetValue(exceptionType.Name,
                    out var exceptionOverrideDetails) == true)
            if (exceptionOverrideDetails.LogLevel != null)
                logLevel = exceptionOverrideDetails.LogLevel.Value;

        _logger
            .Write(
                AdjustLevelForAttempt(logLevel,
                    raiseOnExhaustion: relevantException is not PrintException and not ExternalAuthorizationException),
                relevantException,
                relevantException is CustomException
                    ? "Error while processing integration event with type {Type} threw an exception."
                    : "Unexpected error while processing integration event with type {Type} threw an exception.",
                integrationEvent.GetType().Name);
    }

    /// <summary>
    /// Only Warning is adjusted, and only when an attempt is set with MaxRetryAttempts above zero.
    /// Example with MaxRetryAttempts 5: RetryCount 0 gives Warning, 1 to 4 give Debug, and 5 or
    /// more give Error, or stay Warning when raiseOnExhaustion is false.
    /// </summary>
    private static LogEventLevel AdjustLevelForAttempt(LogEventLevel level,
        bool raiseOnExhaustion = true)
    {
        var attemptContext = _currentJobAttempt.Value;
        if (attemptContext is null || attemptContext.MaxRetryAttempts <= 0 || level != LogEventLevel.Warning)
            return level;

        if (attemptContext.RetryCount >= attemptContext.MaxRetryAttempts)
        {
            if (!raiseOnExhaustion)
                return level;

            return LogEventLevel.Error;
        }

        return attemptContext.RetryCount == 0 ? level : LogEventLevel.Debug;
    }

    /// <summary>
    /// Walks the whole InnerException chain. It returns true for the first DbException whose
    /// SqlState is one of the three listed codes.
    /// </summary>
    private static bool IsDatabaseServerRestart(Exception ex)
    {
        for (Exception? current = ex; current != null; current = current.InnerException)
            if (current is DbException { SqlState: "57P01" or "57P02" or "57P03" })
                return true;
        return false;
    }

    /// <summary>
    /// Unwraps only one JobPerformanceException level; any other exception is returned as it is.
    /// </summary>
    private Exception GetRelevantException(Exception ex)
    {
        if (ex is JobPerformanceException jobPerformanceException)
            return jobPerformanceException.InnerException;
        return ex;
    }

    private Type GetExceptionType(Exception ex)
    {
        return GetRelevantException(ex).GetType();
    }
}
