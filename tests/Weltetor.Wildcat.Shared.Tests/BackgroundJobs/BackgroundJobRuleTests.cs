/*
 * Unit-checks the background job rules without a running Hangfire server: the stall health check
 * fed by a hand-set clock and statistics, the retry delay function, the filters derived from a
 * job's info or method attribute, the batch enqueue argument checks, the job JSON settings with
 * legacy type resolution, and singleton handling in a job scope. The nested job info classes
 * supply the concurrency setting that the filter provider reads.
 */
using Hangfire;
using Hangfire.Common;
using Hangfire.Storage.Monitoring;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Diagnostics.HealthChecks;
using Newtonsoft.Json;
using Weltetor.Wildcat.Shared.BackgroundWorkers;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Attributes;
using Weltetor.Wildcat.Shared.BackgroundWorkers.BackgroundJobs;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Hangfire;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Hangfire.Filters;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Hangfire.Resolvers;
using Weltetor.Wildcat.Shared.BackgroundWorkers.HealthChecks;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Services;
using Weltetor.Wildcat.Shared.Models;
using Xunit;

namespace Weltetor.Wildcat.Shared.Tests.BackgroundJobs;

/// <summary>
/// The rules the background jobs rest on: stall detection, retry delays, the per-job filters, the batch delegate's
/// checks and the job serialization.
/// </summary>
public class BackgroundJobRuleTests
{
    [Fact]
    public async Task StallCheck_TurnsUnhealthyOnlyWhenJobsWaitPastTheThresholdWithNothingCompleting()
    {
        var clock = new Clock();
        var statistics = new StatisticsDto { Enqueued = 3, Succeeded = 10 };
        Exception? storageError = null;
        // The detector calls the delegate on each check, so changing statistics or storageError
        // between checks changes what it sees; time comes only from the test clock.
        var check = new HangfireStallHealthCheck(new HangfireStallDetector(new HangfireStallOptions(), clock,
            () => storageError is null ? statistics : throw storageError, null!));
        async Task<HealthStatus> Status() => (await check.CheckHealthAsync(null!)).Status;

        // The first check records the starting counts; with default options the test expects
        // healthy after 14 minutes without a completion and unhealthy after 16, while three jobs
        // still wait.
        Assert.Equal(HealthStatus.Healthy, await Status());
        clock.Now += TimeSpan.FromMinutes(14);
        Assert.Equal(HealthStatus.Healthy, await Status());
        clock.Now += TimeSpan.FromMinutes(2);
        Assert.Equal(HealthStatus.Unhealthy, await Status());

        // A completion restarts the clock; an empty queue is idle however long nothing completes.
        statistics.Succeeded++;
        // Succeeded rising from 10 to 11 counts as a completion, so the status is healthy again at
        // once.
        Assert.Equal(HealthStatus.Healthy, await Status());
        statistics.Enqueued = 0;
        clock.Now += TimeSpan.FromMinutes(30);
        // With zero enqueued, 30 more minutes without a completion stays healthy.
        Assert.Equal(HealthStatus.Healthy, await Status());

        // Storage that cannot be read is no stall.
        storageError = new InvalidOperationException("storage down");
        // A throwing statistics read yields Degraded, not Unhealthy.
        Assert.Equal(HealthStatus.Degraded, await Status());
    }

    [Fact]
    public void RetryDelay_GrowsWithTheAttemptFromOneMinuteToOneHour()
    {
        // Maps an attempt number to a delay in seconds.
        var delay = JobRetryService.DelayInSecondsByAttemptFunc;

        // Attempts 0 through 13 stay at the one-minute floor, attempt 30 gives 310 seconds, and
        // attempt 200 is held at the one-hour cap.
        Assert.Equal(60, delay(0));
        Assert.Equal(60, delay(13));
        Assert.Equal(310, delay(30));
        Assert.Equal(3600, delay(200));
    }

    [Fact]
    public void FilterProvider_TakesQueueRetriesAndConcurrencyFromTheJobInfoOrTheMethodAttribute()
    {
        var provider = new HangfireJobFilterProvider();

        // OpenJobInfo answers false for disallowing concurrent runs, so no concurrency filter is
        // added; the queue comes from GetQueueName and retries are zero.
        var echo = Filters(provider, Job.FromExpression(() => Run(new OpenJobInfo())));
        Assert.Equal(BackgroundWorkerQueues.Default, echo.OfType<QueueAttribute>().Single().Queue);
        Assert.Equal(0, echo.OfType<AutomaticRetryAttribute>().Single().Attempts);
        Assert.Empty(echo.OfType<DisableConcurrentExecutionAttribute>());

        // No job info: the method's options attribute, and the first argument as the job id of the lock.
        var cleanUp = Filters(provider, Job.FromExpression<DeleteFailedBackgroundJobs>(j => j.ExecuteAsync(Guid.NewGuid(), CancellationToken.None)));
        Assert.Equal(BackgroundWorkerQueues.RecurringJobs, cleanUp.OfType<QueueAttribute>().Single().Queue);
        Assert.Equal(2, cleanUp.OfType<AutomaticRetryAttribute>().Single().Attempts);
        Assert.Single(cleanUp.OfType<DisableConcurrentExecutionAttribute>());

        // A job info that keeps the default (no concurrent runs) must name its job.
        Assert.Throws<ArgumentException>(() => Filters(provider, Job.FromExpression(() => Run(new JobInfo()))));
        // The attribute constructor rejects a queue name it does not know.
        Assert.Throws<ArgumentException>(() => new BackgroundWorkerOptionsAttribute("no-such-queue"));
    }

    [Fact]
    public void EnqueueBatch_RefusesADelegateThatDoesNotTakeTheItemAndTheBatchInfo()
    {
        var worker = new HangfireWorker(Serilog.Core.Logger.None);
        var item = (Func<int, BatchInfo, Task>)BatchItem;

        // The items are strings but the delegate takes an int.
        Assert.Throws<ArgumentException>(() => worker.EnqueueBatch(["a"], item, "batch", new BatchInfo()));
        // The batch info is a string, not an IBatchBackgroundJobInfo.
        Assert.Throws<ArgumentException>(() => worker.EnqueueBatch([1], item, "batch", "no batch info"));
        // The delegate lacks the batch info parameter.
        Assert.Throws<ArgumentException>(() => worker.EnqueueBatch([1], (Func<int, Task>)(_ => Task.CompletedTask), "batch", new BatchInfo()));
    }

    [Fact]
    public void JobSerialization_SkipsIgnoredMembersAndResolvesLegacyTypeNames()
    {
        // Serialized with the settings the Hangfire jobs use, the ignored list must not appear.
        var json = JsonConvert.SerializeObject(new Payload(), HangfireSettings.HangfireSerializerSettings);

        Assert.DoesNotContain("Cache", json);
        Assert.Contains("kept", json);
        // An assembly-qualified name under the old namespace and assembly resolves to the current
        // BackgroundJobSettings type.
        Assert.Equal(typeof(BackgroundJobSettings),
            LegacyNamespaceTypeResolver.Resolve("Weltetor.Wildcat.Domain.Abstractions.Models.BackgroundJobSettings, Weltetor.Wildcat.Domain.Abstractions"));
    }

    [Fact]
    public void JobScope_LeavesSingletonsUndisposed()
    {
        using var provider = new ServiceCollection().AddSingleton<Tracked>().BuildServiceProvider();
        // Wraps a fresh DI scope; a singleton resolved through it belongs to the root provider, so
        // disposing the job scope must leave it alone.
        var scope = new HangfireJobActivatorScope(provider.CreateScope());
        var tracked = (Tracked)scope.Resolve(typeof(Tracked));
        scope.DisposeScope();

        Assert.False(tracked.Disposed);
    }

    /// <summary>
    /// Only a target for Job.FromExpression; the filter provider reads the job info passed as its
    /// argument.
    /// </summary>
    public static void Run(IBackgroundJobInfo info)
    {
    }

    /// <summary>
    /// Matches Func&lt;int, BatchInfo, Task&gt;, the delegate shape EnqueueBatch accepts.
    /// </summary>
    public static Task BatchItem(int item, BatchInfo info) => Task.CompletedTask;

    /// <summary>
    /// Unwraps each JobFilter to its attribute instance so the tests can pick filters by type.
    /// </summary>
    private static List<object> Filters(IJobFilterProvider provider, Job job) => provider.GetFilters(job).Select(f => f.Instance).ToList();

    private sealed class Tracked : IDisposable
    {
        public bool Disposed { get; private set; }
        public void Dispose() => Disposed = true;
    }

    /// <summary>
    /// A TimeProvider whose current time the test sets by hand; the stall detector sees time move
    /// only when Now changes.
    /// </summary>
    private sealed class Clock : TimeProvider
    {
        public DateTimeOffset Now { get; set; } = DateTimeOffset.UtcNow;
        public override DateTimeOffset GetUtcNow() => Now;
    }

    /// <summary>
    /// Keeps the interface's defaults: no concurrent runs.
    /// </summary>
    public class JobInfo : IBackgroundJobInfo
    {
        public string WorkerJobId { get; set; } = string.Empty;
        public Guid? CorrelationId => null;
        public string GetQueueName() => BackgroundWorkerQueues.Default;
        public IBackgroundJobInfo SetCorrelationId(Guid correlationId) => this;
        public Guid? GetJobId() => null;
    }

    /// <summary>
    /// Listing IBackgroundJobInfo again makes OpenJobInfo re-implement the interface, so its public
    /// GetDisallowConcurrentExecution replaces the default that JobInfo inherits; without it the
    /// interface default would still apply.
    /// </summary>
    public class OpenJobInfo : JobInfo, IBackgroundJobInfo
    {
        public bool GetDisallowConcurrentExecution() => false;
    }

    /// <summary>
    /// Serves as the batch info for EnqueueBatch; its setters ignore their arguments and return the
    /// same instance.
    /// </summary>
    public class BatchInfo : OpenJobInfo, IBatchBackgroundJobInfo
    {
        public string BatchId { get; set; } = string.Empty;
        public List<KeyValuePair<string, string>> JobParameters { get; } = new();
        public IBatchBackgroundJobInfo SetBatchId(string batchId) => this;
        public IBatchBackgroundJobInfo AddOrUpdateJobParameter(string key, string value) => this;
    }

    private sealed class Payload
    {
        [BackgroundWorkerJsonIgnore]
        public List<int> Cache { get; set; } = [1, 2];

        [BackgroundWorkerJsonIgnore]
        public string Name { get; set; } = "kept";
    }
}
