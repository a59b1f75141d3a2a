/*
 * Builds the Hangfire filters for one job at runtime: a queue filter, an automatic-retry filter
 * and, when concurrent execution is disallowed, a concurrency lock keyed by the job id. Settings
 * come from the first job argument that implements IBackgroundJobInfo. Without such an argument
 * they come from the BackgroundWorkerOptionsAttribute on the job method, or from its defaults, and
 * the job id is taken from the first argument when it parses as a Guid. Compiled retry-delay
 * functions are cached per argument type in a static dictionary that all instances share, and
 * JobRetryService.DelayInSecondsByAttemptFunc is used when no function is supplied.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Hangfire;
using Hangfire.Common;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Attributes;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Hangfire.Extensions;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Services;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Hangfire.Filters;

/// <summary>
/// Background job information.
/// Provides job level filters contributed by the runtime and implement the supplied interface.
/// </summary>
public class HangfireJobFilterProvider : IJobFilterProvider
{
    /// <summary>
    /// Keyed by the runtime type of the argument, so the first instance of a type fixes the
    /// compiled delay function for every later job with that type. A null result is cached too and
    /// later falls back to the shared default.
    /// </summary>
    private static readonly ConcurrentDictionary<Type, Func<long, int>?> _delayInSecondsByAttemptCache = new();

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

        Guid? jobId = null;
        Func<long, int>? delayInSecondsByAttemptFunc = null;
        AttemptsExceededAction attemptsExceededAction = AttemptsExceededAction.Fail;

        // Only the first matching argument is used; any later IBackgroundJobInfo arguments are
        // ignored.
        var attribute = job.Args.FirstOrDefault(a => a is IBackgroundJobInfo);

        string queueName;
        int retryAttempts;
        bool disallowConcurrentExecution;

        switch (attribute)
        {
            case IBackgroundJobInfo backgroundJobInfo:
                queueName = backgroundJobInfo.GetQueueName();
                retryAttempts = backgroundJobInfo.GetRetryAttempts();
                disallowConcurrentExecution = backgroundJobInfo.GetDisallowConcurrentExecution();
                jobId = backgroundJobInfo.GetJobId();

                // The delay expression is compiled only the first time a given argument type is
                // seen, not on every filter lookup.
                delayInSecondsByAttemptFunc = _delayInSecondsByAttemptCache
                    .GetOrAdd(backgroundJobInfo.GetType(), _ => backgroundJobInfo.GetDelayInSecondsByAttempt()?.Compile());

                // Converts the argument's own exceeded-action setting into Hangfire's
                // AttemptsExceededAction; the Fail default above only survives in the attribute
                // branch.
                attemptsExceededAction = backgroundJobInfo.GetRetryAttemptExceededAction().ToAttemptsExceededAction();
                break;

            default:
            {
                // When the method has no attribute, a newly constructed attribute supplies the
                // default queue, attempt count and concurrency flag.
                var attr = job.Method.GetCustomAttribute<BackgroundWorkerOptionsAttribute>() ??
                           new BackgroundWorkerOptionsAttribute();

                queueName = attr.QueueName;
                retryAttempts = attr.RetryAttempts;
                disallowConcurrentExecution = attr.DisallowConcurrentExecution;

                // From HangfireTools: Assuming that the first argument to the job function is JobId
                if (Guid.TryParse(job.Args.Count > 0 ? job.Args[0]?.ToString() : null, out var jobGuid))
                {
                    jobId = jobGuid;
                }
                break;
            }
        }

        // Covers both the attribute branch, which sets no delay function, and argument types whose
        // delay expression is null.
        delayInSecondsByAttemptFunc ??= JobRetryService.DelayInSecondsByAttemptFunc;

        yield return new JobFilter(new QueueAttribute(queueName), JobFilterScope.Method, null);
        // Retry events are not logged by Hangfire because LogEvents is false.
        yield return new JobFilter(new AutomaticRetryAttribute
        {
            Attempts = retryAttempts, DelayInSecondsByAttemptFunc = delayInSecondsByAttemptFunc,
            OnAttemptsExceeded = attemptsExceededAction, LogEvents = false
        }, JobFilterScope.Method, null);

        if (disallowConcurrentExecution)
        {
            // Because this is an iterator, the exception surfaces during enumeration, after the
            // queue and retry filters have already been yielded.
            if (!jobId.HasValue)
                throw new ArgumentException("Invalid job id. A job id is required to DisallowConcurrentExecution");

            // The lock resource is the job id string, so jobs sharing an id share one lock; the
            // second argument is a timeout of zero seconds.
            yield return new JobFilter(new DisableConcurrentExecutionAttribute(jobId.ToString()!, 0), JobFilterScope.Method, null);
        }
    }
}
