/*
 * Adds Hangfire.Throttling filters for a job from its first argument that implements
 * IThrottledBackgroundJobInfo. A semaphore, mutex or sliding-window filter is added for each of
 * the three ids that is non-empty. When at least one is present, a throttling filter then carries
 * the limit-exceeded action and retry delay. Jobs without such an argument, or whose three ids are
 * all empty, get no filters from here.
 */
using System.Collections.Generic;
using System.Linq;
using Hangfire;
using Hangfire.Common;
using Hangfire.Throttling;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Hangfire.Extensions;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Hangfire.Filters;

/// <summary>
/// Throttled background job information.
/// Provides job level filters contributed by the runtime and implement the supplied interface.
/// </summary>
public class HangfireThrottledJobFilterProvider : IJobFilterProvider
{
    /// <summary>
    /// Returns optional filters for a job
    /// </summary>
    /// <param name="job">The job</param>
    /// <returns>The filters for the job.</returns>
    public IEnumerable<JobFilter> GetFilters(Job job)
    {
        // A null job contributes no filters.
        if (job == null)
            yield break;

        // Only the first matching argument is consulted.
        var attribute = job.Args.FirstOrDefault(a => a is IThrottledBackgroundJobInfo);

        switch (attribute)
        {
            case IThrottledBackgroundJobInfo backgroundJobInfo:

                // With no semaphore, mutex or sliding-window id there is nothing to throttle, so
                // not even the throttling filter is added.
                if (string.IsNullOrEmpty(backgroundJobInfo.GetSemaphoreId()) &&
                    string.IsNullOrEmpty(backgroundJobInfo.GetMutexId()) &&
                    string.IsNullOrEmpty(backgroundJobInfo.GetSlidingWindowId()))
                    yield break;

                if (!string.IsNullOrEmpty(backgroundJobInfo.GetSemaphoreId()))
                {
                    var semaphoreId = backgroundJobInfo.GetSemaphoreId();
                    yield return new JobFilter(new SemaphoreAttribute(semaphoreId), JobFilterScope.Method, null);
                }

                if (!string.IsNullOrEmpty(backgroundJobInfo.GetMutexId()))
                {
                    var mutexId = backgroundJobInfo.GetMutexId();
                    yield return new JobFilter(new MutexAttribute(mutexId), JobFilterScope.Method, null);
                }

                if (!string.IsNullOrEmpty(backgroundJobInfo.GetSlidingWindowId()))
                {
                    var slidingWindowId = backgroundJobInfo.GetSlidingWindowId();
                    yield return new JobFilter(new SlidingWindowAttribute(slidingWindowId), JobFilterScope.Method, null);
                }

                // The throttling filter is emitted whenever at least one id above was present.
                var throttlingAction = backgroundJobInfo.GetThrottlingLimitExceededAction().ToThrottlingAction();
                var retryDelay = backgroundJobInfo.GetThrottlingLimitExceededRetryDelay();
                // TotalSeconds is truncated by the cast, so a 90.9-second delay becomes 90 and
                // anything under one second becomes 0.
                yield return new JobFilter(new ThrottlingAttribute(throttlingAction, (int)retryDelay.TotalSeconds), JobFilterScope.Method, null);
                break;
        }
    }
}
