/*
 * Method calls are passed as expression trees, so they are recorded as data to run later instead
 * of running at the call site. The scheduling methods return strings, and later methods address
 * jobs and batches by string ids such as parentId, batchId or jobId. Work can be enqueued,
 * delayed, made recurring by cron expression, batched, chained as a continuation, parameterised,
 * throttled, inspected or deleted.
 */
using Weltetor.Wildcat.Shared.BackgroundWorkers.Models;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Models.BackgroundJobs;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers;

public interface IBackgroundWorker
{
    string Enqueue(Expression<Action> methodCall, string queue = null);
    string Enqueue(Expression<Func<Task>> methodCall, string queue = null);
    /// <summary>
    /// In the generic overloads, the lambda's parameter is the T instance whose method runs, so the
    /// caller never passes that instance in.
    /// </summary>
    string Enqueue<T>(Expression<Action<T>> methodCall, string queue = null);
    string Enqueue<T>(Expression<Func<T, Task>> methodCall, string queue = null);
    void AddRecurringJob(string jobId, Expression<Action> methodCall, string cronExpression, string timeZoneId = null);
    (string batchId, IEnumerable<string> jobIds) EnqueueBatch<TItem>(IEnumerable<TItem> items, Delegate methodCall, string description, params object[] parameters);
    /// <summary>
    /// The second overload additionally takes the batchId to use. Both overloads return a string.
    /// </summary>
    string CreateEmptyBatch(string batchName);
    string CreateEmptyBatch(string batchId, string batchName);
    (string batchId, IEnumerable<string> jobIds) ContinueBatchWith<TItem>(string parentBatchId, BackgroundJobBatchContinuationOptions batchContinuationOptions, IEnumerable<TItem> items, Delegate methodCall, string description, params object[] parameters);
    string ContinueBatchWith(string batchId, Expression<Func<Task>> methodCall);
    /// <summary>
    /// Batch continuations use BackgroundJobBatchContinuationOptions, while ContinueJobWith uses
    /// BackgroundJobContinuationOptions, and the two enums give OnlyOnDeletedState different bits
    /// (4 versus 2).
    /// </summary>
    string ContinueBatchWith(string batchId, Expression<Func<Task>> methodCall, BackgroundJobBatchContinuationOptions options);
    bool AttachToBatch(string batchId, Expression<Func<Task>> methodCall);
    string ContinueJobWith(string parentId, Expression<Action> methodCall, BackgroundJobContinuationOptions options);
    string ContinueJobWith(string parentId, Expression<Func<Task>> methodCall, BackgroundJobContinuationOptions options);
    void SetJobParameter(string jobId, string paramName, string value);
    T GetJobParameter<T>(string jobId, string paramName);
    Task<BackgroundWorkerStatus> GetWorkerStatus(string jobId, CancellationToken cancellationToken);
    Task<T> GetWorkerResult<T>(string workerId, CancellationToken cancellationToken);
    Task<string> GetWorkerResult(string workerId, CancellationToken cancellationToken);
    Task<string> GetErrorMessage(string workerId, CancellationToken cancellationToken);
    Task<long> DeleteFailedJobs(TimeSpan retentionPeriod, CancellationToken cancellationToken);
    /// <summary>
    /// Takes the ids of recurring jobs that still exist, not the ones to remove, and returns a
    /// long.
    /// </summary>
    Task<long> DeleteRemovedRecurringJobs(List<Guid> existingJobIds, CancellationToken cancellationToken);
    string Schedule(Expression<Func<Task>> methodCall, TimeSpan delay);
    string Schedule(string queueName, Expression<Func<Task>> methodCall, TimeSpan delay);
    Task<string> GetScheduledJobIdFromCustomJobId(string customJobId, CancellationToken cancellationToken);
    Task<string> GetScheduledJobIdFromCustomIdAndKey(string customJobId, string customJobIdKey, CancellationToken cancellationToken);
    Task<bool> RequeueScheduledJob(string jobId, CancellationToken cancellationToken);
    /// <summary>
    /// Throttling primitives are added or replaced by id: a semaphore with maxCount slots, or a
    /// sliding window allowing limit per interval, split into buckets.
    /// </summary>
    void AddOrUpdateSemaphore(string semaphoreId, int maxCount, string description = null);
    void AddOrUpdateSlidingWindow(string slidingWindowId, int limit, TimeSpan interval, int buckets, string description = null);
    Task<bool> RequeueScheduledJob(string jobId, TimeSpan delay, CancellationToken cancellationToken);
    Task<bool> DeleteScheduledJob(string jobId, CancellationToken cancellationToken);
    Task<bool> DeleteJob(string jobId, CancellationToken cancellationToken);
    Task<bool> CancelBatchJob(string batchId);
}
