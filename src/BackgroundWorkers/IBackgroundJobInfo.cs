/*
 * Describes how a background job is queued: its queue, its ids and a correlation id. Default
 * members give no retries, no custom delay, Fail when retries run out, no extra parameters, no
 * concurrent runs and no start delay.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers;

public interface IBackgroundJobInfo
{
    string GetQueueName();

    IBackgroundJobInfo SetCorrelationId(Guid correlationId);

    Guid? GetJobId();

    string WorkerJobId { get; set; }

    Guid? CorrelationId { get; }

    /// <summary>
    /// Null means the job supplies no per-attempt delay expression.
    /// </summary>
    Expression<Func<long, int>> GetDelayInSecondsByAttempt()
    {
        return null;
    }

    int GetRetryAttempts()
    {
        return 0;
    }

    Models.RetryAttemptsExceededAction GetRetryAttemptExceededAction()
    {
        return Models.RetryAttemptsExceededAction.Fail;
    }

    IEnumerable<KeyValuePair<string, string>> GetExtraParameters()
    {
        return [];
    }

    /// <summary>
    /// Defaults to true, so jobs block concurrent runs unless they override this.
    /// </summary>
    bool GetDisallowConcurrentExecution()
    {
        return true;
    }

    string GetTypeName()
    {
        return GetType().Name;
    }

    TimeSpan GetStartDelay()
    {
        return TimeSpan.Zero;
    }
}
