/*
 * Base job info for integration events. Unlike the interface defaults, it uses the
 * integration-events queue, allows concurrent runs and allows 100 retries. Its members are
 * virtual, so each event type can change them.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Models;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers;

public abstract class IntegrationEventBackgroundJobInfo : IBackgroundJobInfo
{
    /// <summary>
    /// Set only through SetCorrelationId, which returns this so calls can be chained.
    /// </summary>
    public virtual Guid? CorrelationId { get; private set; }

    public string WorkerJobId { get; set; }

    public virtual Expression<Func<long, int>> GetDelayInSecondsByAttempt()
    {
        return null;
    }

    public virtual string GetQueueName()
    {
        return BackgroundWorkerQueues.IntegrationEvents;
    }

    public virtual bool GetDisallowConcurrentExecution()
    {
        return false;
    }

    public virtual int GetRetryAttempts()
    {
        return 100;
    }

    public virtual IBackgroundJobInfo SetCorrelationId(Guid correlationId)
    {
        CorrelationId = correlationId;
        return this;
    }

    /// <summary>
    /// Null means this base gives the job no id of its own.
    /// </summary>
    public virtual Guid? GetJobId()
    {
        return null;
    }

    public virtual IEnumerable<KeyValuePair<string, string>> GetExtraParameters()
    {
        return [];
    }

    public virtual RetryAttemptsExceededAction GetRetryAttemptExceededAction()
    {
        return RetryAttemptsExceededAction.Fail;
    }

    public virtual TimeSpan GetStartDelay()
    {
        return TimeSpan.Zero;
    }
}
