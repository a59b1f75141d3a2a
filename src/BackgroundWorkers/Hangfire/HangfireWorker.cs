/*
 * Wraps Hangfire's static job, batch, recurring-job and throttling APIs behind IBackgroundWorker,
 * adding verbose logging of new job ids, mapping of Hangfire state names to
 * BackgroundWorkerStatus, and casts from this library's option enums to Hangfire's. Job creation
 * goes through Hangfire's global JobStorage.Current. Job-parameter and state-data reads and writes
 * use one connection that the instance opens lazily and keeps, while monitoring and cleanup calls
 * open their own connections per call. The kept connection is released by Dispose. The two batch
 * methods take a delegate whose first parameter is the item type and whose second takes the
 * IBatchBackgroundJobInfo passed as the first extra argument.
 */
using System.Linq.Expressions;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Models;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Models.BackgroundJobs;
using Hangfire;
using Hangfire.Batches.States;
using Hangfire.Common;
using Hangfire.States;
using Hangfire.Storage;
using Hangfire.Throttling;
using Serilog;
using Serilog.Events;
using TimeZoneConverter;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Hangfire;

public class HangfireWorker : IBackgroundWorker, IDisposable
{
    private readonly ILogger _logger;

    /// <summary>
    /// Read once at construction, so a later change of the minimum log level does not switch
    /// verbose enqueue and schedule logging on or off for this instance.
    /// </summary>
    private readonly bool _willLogVerbose;

    /// <summary>
    /// Held for the instance's lifetime once opened and disposed in Dispose(bool).
    /// </summary>
    private IStorageConnection _storage;

    /// <summary>
    /// Opened on first access, so JobStorage.Current must be configured before the first parameter
    /// or result call; later calls reuse the same connection.
    /// </summary>
    private IStorageConnection Storage =>
        _storage ??= JobStorage.Current
            .GetConnection();

    public HangfireWorker(ILogger logger)
    {
        _logger = logger;
        _willLogVerbose = _logger.IsEnabled(LogEventLevel.Verbose);
    }

    public string Enqueue(Expression<Action> methodCall, string queue = null)
    {
        string jobId;

        // A null, empty or whitespace queue uses Hangfire's default-queue overload; any other
        // value routes the job to that named queue. The other Enqueue overloads follow the same
        // rule.
        if (string.IsNullOrWhiteSpace(queue))
            jobId = BackgroundJob
                .Enqueue(methodCall);
        else
            jobId = BackgroundJob
                .Enqueue(queue, methodCall);

        if (_willLogVerbose)
            _logger.Verbose("Enqueued job {BackgroundJobId}", jobId);
        return jobId;
    }

    public string Enqueue(Expression<Func<Task>> methodCall, string queue = null)
    {
        string jobId;

        if (string.IsNullOrWhiteSpace(queue))
            jobId = BackgroundJob
                .Enqueue(methodCall);
        else
            jobId = BackgroundJob
                .Enqueue(queue, methodCall);

        if (_willLogVerbose)
            _logger.Verbose("Enqueued job {BackgroundJobId}", jobId);
        return jobId;
    }

    public string Enqueue<T>(Expression<Action<T>> methodCall, string queue = null)
    {
        string jobId;

        if (string.IsNullOrWhiteSpace(queue))
            jobId = BackgroundJob
                .Enqueue(methodCall);
        else
            jobId = BackgroundJob
                .Enqueue(queue, methodCall);

        if (_willLogVerbose)
            _logger.Verbose("Enqueued job {BackgroundJobId}", jobId);
        return jobId;
    }

    public string Enqueue<T>(Expression<Func<T, Task>> methodCall, string queue = null)
    {
        string jobId;

        if (string.IsNullOrWhiteSpace(queue))
            jobId = BackgroundJob
                .Enqueue(methodCall);
        else
            jobId = BackgroundJob
                .Enqueue(queue, methodCall);

        if (_willLogVerbose)
            _logger.Verbose("Enqueued job {BackgroundJobId}", jobId);
        return jobId;
    }

    /// <summary>
    /// Creates one Hangfire batch holding one enqueued job per item and returns the batch id with
    /// the child job ids. Each job calls methodCall's method with the item followed by every value
    /// in parameters. For items {1, 2} and parameters {info, "x"}, the jobs are Method(1, info,
    /// "x") and Method(2, info, "x"). This is why the method's second parameter must accept
    /// parameters[0].
    /// </summary>
    public (string batchId, IEnumerable<string> jobIds) EnqueueBatch<TItem>(IEnumerable<TItem> items, Delegate methodCall, string description, params object[] parameters)
    {
        var methodParams = methodCall.Method.GetParameters();

        // The first-parameter check uses exact type equality, so a delegate declared with a base
        // type or interface of TItem is rejected.
        if (methodParams.Length == 0 || methodParams[0].ParameterType != typeof(TItem))
            throw new ArgumentException($"First parameter of delegate method must be of type {typeof(TItem).Name}");

        if (methodParams.Length == 1 || !typeof(IBatchBackgroundJobInfo).IsAssignableFrom(methodParams[1].ParameterType) ||
            parameters[0] is not IBatchBackgroundJobInfo batchBackgroundJobInfo)
            throw new ArgumentException("Second parameter of delegate method must be of type IBatchBackgroundJobInfo");

        var childJobIds = new List<string>();

        var parentBatchId = BatchJob.StartNew(batch =>
            {
                // The batch id is written into the shared info object before any child job is
                // created, so every job's argument list refers to an object that already carries
                // it.
                batchBackgroundJobInfo.SetBatchId(batch.BatchId);

                foreach (var item in items)
                {
                    // The same info object is reused for every item, and its ItemId is overwritten
                    // with item.ToString() just before that item's job is created.
                    batchBackgroundJobInfo.AddOrUpdateJobParameter("ItemId", item.ToString());

                    // Only the delegate's declaring type and MethodInfo go into the Job. Any
                    // target instance the delegate captured is not kept, and Hangfire resolves the
                    // instance when the job runs.
                    var jobId = batch.Create(
                        new Job(methodCall.Method.DeclaringType, methodCall.Method, new object[]
                        {
                            item
                        }.Concat(parameters)
                            .ToArray()), new EnqueuedState());

                    childJobIds.Add(jobId);
                }
            }, !string.IsNullOrWhiteSpace(description) ? description : methodCall.Method.DeclaringType?.Name);

        // childJobIds is filled inside the StartNew callback and lists ids in the order of items.
        return (parentBatchId, childJobIds);
    }

    /// <summary>
    /// Creates a batch with no jobs, already in the started state, and returns its id.
    /// </summary>
    public string CreateEmptyBatch(string batchName)
    {
        return new BatchJobClient()
            .Create(_ =>
            {
            }, new BatchStartedState(), batchName);
    }

    /// <summary>
    /// Starts an empty batch nested inside the existing batch batchId. nestedBatchId stays null
    /// unless Attach runs the callback.
    /// </summary>
    public string CreateEmptyBatch(string batchId, string batchName)
    {
        var client = new BatchJobClient();
        string nestedBatchId = null;

        client.Attach(batchId,
            batch =>
            {
                nestedBatchId = batch.StartNew(_ =>
                {
                }, batchName);
            });

        return nestedBatchId;
    }

    /// <summary>
    /// Returns Attach's own bool result for the batch.
    /// </summary>
    public bool AttachToBatch(string batchId, Expression<Func<Task>> methodCall)
    {
        return new BatchJobClient()
            .Attach(batchId, batch => { batch.Enqueue(methodCall); });
    }

    /// <summary>
    /// The delay is counted from the moment of the call. The job goes to the default queue here and
    /// to queueName in the overload below.
    /// </summary>
    public string Schedule(Expression<Func<Task>> methodCall, TimeSpan delay)
    {
        var jobId = BackgroundJob.Schedule(methodCall, delay);
        if (_willLogVerbose)
            _logger.Verbose("Scheduled job {BackgroundJobId} to run in {Delay}", jobId, delay);
        return jobId;
    }

    public string Schedule(string queueName, Expression<Func<Task>> methodCall, TimeSpan delay)
    {
        var jobId = BackgroundJob.Schedule(queueName, methodCall, delay);
        if (_willLogVerbose)
            _logger.Verbose("Scheduled job {BackgroundJobId} to run in {Delay}", jobId, delay);
        return jobId;
    }

    /// <summary>
    /// Works like EnqueueBatch, including the argument order and validation, but the new batch is
    /// started as a continuation of parentBatchId and returns the new batch's id. The options cast
    /// requires BackgroundJobBatchContinuationOptions to share numeric values with Hangfire's
    /// BatchContinuationOptions.
    /// </summary>
    public (string batchId, IEnumerable<string> jobIds) ContinueBatchWith<TItem>(
        string parentBatchId,
        BackgroundJobBatchContinuationOptions batchContinuationOptions, IEnumerable<TItem> items,
        Delegate methodCall, string description, params object[] parameters)
    {
        var methodParams = methodCall.Method.GetParameters();

        if (methodParams.Length == 0 || methodParams[0].ParameterType != typeof(TItem))
            throw new ArgumentException($"First parameter of delegate method must be of type {typeof(TItem).Name}");

        if (methodParams.Length == 1 || !typeof(IBatchBackgroundJobInfo).IsAssignableFrom(methodParams[1].ParameterType) ||
            parameters[0] is not IBatchBackgroundJobInfo batchBackgroundJobInfo)
            throw new ArgumentException("Second parameter of delegate method must be of type IBatchBackgroundJobInfo");

        var childJobIds = new List<string>();

        var parentId = BatchJob.ContinueBatchWith(parentBatchId, batch =>
        {
            batchBackgroundJobInfo.SetBatchId(batch.BatchId);

            foreach (var item in items)
            {
                batchBackgroundJobInfo.AddOrUpdateJobParameter("ItemId", item.ToString());

                var jobId = batch.Create(
                    new Job(methodCall.Method.DeclaringType, methodCall.Method, new object[]
                    {
                        item
                    }.Concat(parameters)
                        .ToArray()), new EnqueuedState());

                childJobIds.Add(jobId);
            }
        }, !string.IsNullOrWhiteSpace(description) ? description : methodCall.Method.DeclaringType?.Name, (BatchContinuationOptions)batchContinuationOptions);

        return (parentId, childJobIds);
    }

    /// <summary>
    /// Creates a single job that waits for batchId and uses Hangfire's default continuation
    /// options.
    /// </summary>
    public string ContinueBatchWith(string batchId, Expression<Func<Task>> methodCall)
    {
        return new BackgroundJobClient()
            .ContinueBatchWith(batchId, methodCall);
    }

    public string ContinueBatchWith(string batchId, Expression<Func<Task>> methodCall, BackgroundJobBatchContinuationOptions options)
    {
        return new BackgroundJobClient()
            .ContinueBatchWith(batchId, methodCall,  null, (BatchContinuationOptions)options);
    }

    /// <summary>
    /// The cast to JobContinuationOptions relies on both enums sharing numeric values, as does the
    /// Func&lt;Task&gt; overload below.
    /// </summary>
    public string ContinueJobWith(string parentId, Expression<Action> methodCall, BackgroundJobContinuationOptions options)
    {
        return BackgroundJob
            .ContinueJobWith(parentId, methodCall, (JobContinuationOptions)options);
    }

    public string ContinueJobWith(string parentId, Expression<Func<Task>> methodCall, BackgroundJobContinuationOptions options)
    {
        return BackgroundJob
            .ContinueJobWith(parentId, methodCall, (JobContinuationOptions)options);
    }

    /// <summary>
    /// Writes value as given, with no serialization, through the kept connection.
    /// </summary>
    public void SetJobParameter(string jobId, string paramName, string value)
    {
        Storage
            .SetJobParameter(jobId, paramName, value);
    }

    /// <summary>
    /// A missing or empty parameter yields default(T). A stored value is passed through
    /// SerializationHelper.Deserialize, so a value written raw by SetJobParameter must already be
    /// in that serialized form to be read back as T.
    /// </summary>
    public T? GetJobParameter<T>(string jobId, string paramName)
    {
        var paramValue = Storage
            .GetJobParameter(jobId, paramName);

        if (!string.IsNullOrEmpty(paramValue))
            return SerializationHelper.Deserialize<T>(paramValue);

        return default;
    }

    public void AddRecurringJob(string jobId, Expression<Action> methodCall, string cronExpression, string timeZoneId = null)
    {
        // A null, empty or unrecognised timeZoneId leaves the schedule in UTC and raises no error.
        // TZConvert accepts both IANA and Windows time-zone ids.
        var timeZone = TimeZoneInfo.Utc;

        if (!string.IsNullOrEmpty(timeZoneId))
            if (TZConvert.TryGetTimeZoneInfo(timeZoneId, out var info))
                timeZone = info;

        RecurringJob
            .AddOrUpdate(jobId, methodCall, cronExpression, new RecurringJobOptions
            {
                TimeZone = timeZone
            });
    }

    /// <summary>
    /// Reads History[0], the newest entry in Hangfire's job history, as the current state. A
    /// missing job or a null state name maps to NotFound, as does the Deleted state. Any other
    /// unlisted state name is logged and reported as NotFound.
    /// </summary>
    public Task<BackgroundWorkerStatus> GetWorkerStatus(string jobId, CancellationToken cancellationToken)
    {
        var jobDetails = JobStorage.Current
            .GetMonitoringApi()?
            .JobDetails(jobId);

        return Task.FromResult(jobDetails?.History[0]?.StateName switch
        {
            "Enqueued" => BackgroundWorkerStatus.Enqueued,
            "Scheduled" => BackgroundWorkerStatus.Scheduled,
            "Awaiting" => BackgroundWorkerStatus.Awaiting,
            "Processing" => BackgroundWorkerStatus.Processing,
            "Succeeded" => BackgroundWorkerStatus.Succeeded,
            "Failed" => BackgroundWorkerStatus.Failed,
            "Deleted" => BackgroundWorkerStatus.NotFound,
            null => BackgroundWorkerStatus.NotFound,
            { } state => UnknownState(jobId, state)
        });

        BackgroundWorkerStatus UnknownState(string id, string state)
        {
            // Unmapped states are logged and reported as NotFound instead of throwing.
            _logger.Warning(
                "Background job {BackgroundJobId} is in state {JobState}, which this worker does not map. Reporting it as not found.",
                id, state);
            return BackgroundWorkerStatus.NotFound;
        }
    }

    /// <summary>
    /// Reads the job's current state data and deserializes its "Result" entry, which Hangfire
    /// records in the Succeeded state. When no state data exists, default(T) is returned.
    /// </summary>
    public Task<T?> GetWorkerResult<T>(string workerId, CancellationToken cancellationToken)
    {
        const string key = "Result";

        var stateData = Storage
            .GetStateData(workerId);

        return stateData is not null ? Task.FromResult(SerializationHelper.Deserialize<T>(stateData.Data[key])) :
            Task.FromResult(default(T?));
    }

    /// <summary>
    /// Returns the raw, still serialized "Result" string, or null when the job has no state data.
    /// </summary>
    public Task<string?> GetWorkerResult(string workerId, CancellationToken cancellationToken)
    {
        const string key = "Result";

        var stateData = Storage
            .GetStateData(workerId);

        return Task.FromResult(stateData?.Data[key]);
    }

    /// <summary>
    /// "ExceptionMessage" is recorded in Hangfire's Failed state data, so this reads the message of
    /// the current failure.
    /// </summary>
    public Task<string?> GetErrorMessage(string workerId, CancellationToken cancellationToken)
    {
        const string key = "ExceptionMessage";

        var stateData = Storage
            .GetStateData(workerId);

        return Task.FromResult(stateData?.Data[key]);
    }

    /// <summary>
    /// Loads every failed job in one page and deletes those whose failure is older than
    /// retentionPeriod. With a retention of 7 days, a job that failed 8 days ago has FailedAt
    /// before UtcNow minus 7 days and is deleted, while one that failed 6 days ago is kept.
    /// </summary>
    public Task<long> DeleteFailedJobs(TimeSpan retentionPeriod, CancellationToken cancellationToken)
    {
        var deletedCount = 0L;

        var failedJobs = JobStorage.Current
            .GetMonitoringApi()?
            .FailedJobs(0, int.MaxValue);

        if (failedJobs == null || failedJobs.Count == 0) return Task.FromResult(deletedCount);

        var client = new BackgroundJobClient(JobStorage.Current);

        foreach (var kvp in failedJobs)
        {
            var job = kvp.Value;

            if (job == null) continue;

            // Entries no longer in the failed state, or without a failure time, are skipped.
            if (job.InFailedState is false || job.FailedAt is null) continue;

            // FailedAt is compared against UtcNow, so the cutoff is computed in UTC.
            if (job.FailedAt < DateTime.UtcNow.Add(-retentionPeriod))
            {
                client
                    .Delete(kvp.Key);

                deletedCount++;
            }
        }

        if (_logger.IsEnabled(LogEventLevel.Debug)) _logger.Debug("Deleted {Count} failed jobs", deletedCount);
        return Task.FromResult(deletedCount);
    }

    /// <summary>
    /// Removes every recurring job whose id is not in existingJobIds and returns the number
    /// removed. Each stored recurring job id is parsed with Guid.Parse, so a non-Guid id throws
    /// FormatException.
    /// </summary>
    public Task<long> DeleteRemovedRecurringJobs(List<Guid> existingJobIds, CancellationToken cancellationToken)
    {
        var deletedCount = 0L;

        var recurringJobs = JobStorage.Current
            .GetConnection()
            .GetRecurringJobs();

        if (recurringJobs == null || recurringJobs.Count == 0) return Task.FromResult(0L);

        var recurringJobManager = new RecurringJobManager(JobStorage.Current);

        foreach (var job in recurringJobs)
        {
            if (existingJobIds.Contains(Guid.Parse(job.Id))) continue;

            recurringJobManager.RemoveIfExists(job.Id);
            deletedCount++;
        }

        return Task.FromResult(deletedCount);
    }

    public async Task<string?> GetScheduledJobIdFromCustomJobId(string customJobId, CancellationToken cancellationToken)
    {
        return await GetScheduledJobIdFromCustomIdAndKey(customJobId, "CustomJobId", cancellationToken);
    }

    /// <summary>
    /// Pages through scheduled jobs 20 at a time and returns the id of the first whose
    /// customJobIdKey parameter equals customJobId, or null if none match. The scheduled count is
    /// read once before paging. cancellationToken is not consulted.
    /// </summary>
    public async Task<string?> GetScheduledJobIdFromCustomIdAndKey(string customJobId, string customJobIdKey, CancellationToken cancellationToken)
    {
        await Task.CompletedTask;

        var monitoringApi = JobStorage.Current
            .GetMonitoringApi();

        var readOnlyConnection = JobStorage.Current
            .GetReadOnlyConnection();

        var scheduledCount = monitoringApi.ScheduledCount();

        if (scheduledCount == 0) return null;

        const int pageSize = 20;
        var pageOffset = 0;

        while (pageOffset < scheduledCount)
        {
            var scheduledJobs = monitoringApi.ScheduledJobs(pageOffset, pageSize);

            if (scheduledJobs is null || scheduledJobs.Count == 0) break;

            foreach (var job in scheduledJobs)
            {
                var customId = readOnlyConnection.GetJobParameter(job.Key, customJobIdKey);
                // Parameters are stored serialized, so surrounding double quotes are trimmed
                // before comparing. A stored "\"abc\"" matches customJobId "abc".
                var isSame = customId?.Trim('"') == customJobId;

                if (isSame) return job.Key;
            }

            pageOffset += pageSize;
        }

        return null;
    }

    public async Task<bool> RequeueScheduledJob(string jobId, CancellationToken cancellationToken)
    {
        await Task.CompletedTask;
        return RequeueScheduledJob(jobId, null);
    }

    public async Task<bool> RequeueScheduledJob(string jobId, TimeSpan delay, CancellationToken cancellationToken)
    {
        await Task.CompletedTask;
        return RequeueScheduledJob(jobId, delay);
    }

    public async Task<bool> DeleteScheduledJob(string jobId, CancellationToken cancellationToken)
    {
        await Task.CompletedTask;
        // Deletes the job only while it is in the Scheduled state and returns false otherwise.
        return BackgroundJob.Delete(jobId, ScheduledState.StateName);
    }

    public async Task<bool> DeleteJob(string jobId, CancellationToken cancellationToken)
    {
        await Task.CompletedTask;
        return BackgroundJob.Delete(jobId);
    }

    public async Task<bool> CancelBatchJob(string batchId)
    {
        await Task.CompletedTask;
        return BatchJob.Cancel(batchId);
    }

    /// <summary>
    /// The ThrottlingManager is built on JobStorage.Current. Re-adding an existing id replaces its
    /// maxCount and description.
    /// </summary>
    public void AddOrUpdateSemaphore(string semaphoreId, int maxCount, string description = null)
    {
        var throttlingManager = new ThrottlingManager(); 
        throttlingManager.AddOrUpdateSemaphore(semaphoreId, new SemaphoreOptions(maxCount, description)); 
    }

    /// <summary>
    /// Configures a throttle of at most limit executions per interval, tracked across the given
    /// number of buckets.
    /// </summary>
    public void AddOrUpdateSlidingWindow(string slidingWindowId, int limit, TimeSpan interval, int buckets, string description = null)
    {
        var throttlingManager = new ThrottlingManager(); 
        throttlingManager.AddOrUpdateSlidingWindow(slidingWindowId, new SlidingWindowOptions(limit, interval, buckets, description)); 
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Only the lazily opened connection is owned by the instance. A connection never opened stays
    /// null and is skipped.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Dispose managed resources
            _storage?.Dispose();
        }
    }

    /// <summary>
    /// An already enqueued job counts as success with no change. A scheduled job is rescheduled by
    /// delay if one is given, or otherwise moved straight into a queue. Missing jobs and jobs in
    /// any other state return false. For example, a Scheduled job with a delay of 5 minutes is
    /// rescheduled to run 5 minutes from now.
    /// </summary>
    private static bool RequeueScheduledJob(string jobId, TimeSpan? delay)
    {
        var stateData = JobStorage.Current
            .GetReadOnlyConnection()
            .GetStateData(jobId);

        if (stateData is null) return false;
        if (stateData.Name == EnqueuedState.StateName) return true;

        if (stateData.Name == ScheduledState.StateName)
        {
            if (delay != null)
                return BackgroundJob.Reschedule(jobId, delay.Value);
            return BackgroundJob.Requeue(jobId);
        }

        return false;
    }
}
