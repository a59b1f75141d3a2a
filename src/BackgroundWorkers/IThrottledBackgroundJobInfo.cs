/*
 * Adds semaphore, mutex and sliding-window ids for throttling a job. By default, a job over its
 * limit is retried after 30 seconds.
 */
using System;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers;

public interface IThrottledBackgroundJobInfo
{
    string GetSemaphoreId();
    string GetMutexId();
    string GetSlidingWindowId();
    Models.ThrottlingLimitExceededAction GetThrottlingLimitExceededAction()
    {
        return Models.ThrottlingLimitExceededAction.RetryJob;
    }

    TimeSpan GetThrottlingLimitExceededRetryDelay()
    {
        return TimeSpan.FromSeconds(30);
    }
}
