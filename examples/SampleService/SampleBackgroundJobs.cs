/*
 * Sets up Hangfire background jobs and maps endpoints that start them and read them back. The
 * settings are bound first, then the worker, the server, the dashboard, the jobs and the stall
 * health check are added, and the container receives the worker and the sample's scoped types. An
 * endpoint builds a job-info object and passes IBackgroundWorker a call to a SampleJobs method,
 * together with that job info. When the job runs, its SampleJobResult records the note, the
 * ambient correlation id and the SampleJobScope id it ran with. SampleUnitOfWork dispatches the
 * queued direct events each time it saves.
 */
using Autofac;
using CorrelationId.Abstractions;
using CorrelationId.DependencyInjection;
using Hangfire;
using Hangfire.Common;
using Hangfire.Storage;
using System.Text.Json.Nodes;
using Prometheus;
using Weltetor.Wildcat.Shared.Authentication.Models;
using Weltetor.Wildcat.Shared.BackgroundWorkers;
using Weltetor.Wildcat.Shared.BackgroundWorkers.ConfigurationOptions;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Extensions;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Models;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Models.BackgroundJobs;
using Weltetor.Wildcat.Shared.Events.DirectEvents;
using Weltetor.Wildcat.Shared.Events.DomainEvents;
using Weltetor.Wildcat.Shared.Events.IntegrationEvents;
using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.Metrics;
using Weltetor.Wildcat.Shared.Models;
using WildcatAuthenticationOptions = Weltetor.Wildcat.Shared.Authentication.AuthenticationOptions;

namespace SampleService;

/// <summary>
/// The host's part of background jobs: the Hangfire worker and server on the local Redis (keys under
/// "{machine}:{ServiceName}:hangfire:"), the recurring clean-up job, the dashboard, the stall health check and the
/// Hangfire gauges, with settings under "BackgroundJobs". The endpoints under /background-jobs start the sample's
/// jobs and read them back.
/// </summary>
public static class SampleBackgroundJobs
{
    public static void AddSampleBackgroundJobs(this WebApplicationBuilder builder)
    {
        var section = builder.Configuration.GetSection("BackgroundJobs");
        // Each subsection binds its own options type: "Redis", "Settings" and "DeleteFailedJobs".
        builder.Services.Configure<BackgroundWorkerRedisConnectionOptions>(section.GetSection("Redis"));
        builder.Services.Configure<BackgroundJobSettings>(section.GetSection("Settings"));
        builder.Services.Configure<DeleteFailedBackgroundJobOptions>(section.GetSection("DeleteFailedJobs"));
        // The dashboard policy takes the Basic user whose user name is "Dashboard-User".
        builder.Services.PostConfigure<WildcatAuthenticationOptions>(options =>
            options.BasicCredentials?.Users?.Add(section.GetSection("DashboardUser").Get<BasicAuthUser>()!));

        // All six response type arguments are the same class, so every kind of API-job error has
        // the same shape; throttled jobs are delayed at least one second.
        builder.Services.AddHangfireJobWorker<SampleJobResponse, SampleJobResponse, SampleJobResponse, SampleJobResponse, SampleJobResponse, SampleJobResponse>(
            minimumThrottleDelayInSeconds: 1);
        // A one-second schedule poll lets a job scheduled through /echo start within about a
        // second of its due time.
        builder.Services.AddHangfireWorkerServer(options => section.GetSection("Server").Bind(options), schedulePollingInterval: TimeSpan.FromSeconds(1));
        builder.Services.AddBackgroundWorkerDashboardAuthorization();
        builder.Services.AddBackgroundWorkerJobs();
        builder.Services.AddHealthChecks().AddHangfireStallCheck();

        builder.Host.ConfigureContainer<ContainerBuilder>(container =>
        {
            container.RegisterHangfireWorker();
            // SampleJobs and SampleJobScope are both per lifetime scope, so jobs that run in one
            // scope get the same SampleJobScope and report the same ScopeId.
            container.RegisterType<SampleJobs>().InstancePerLifetimeScope();
            container.RegisterType<SampleJobScope>().InstancePerLifetimeScope();
            container.RegisterType<SampleUnitOfWork>().As<IUnitOfWork>().InstancePerLifetimeScope();
        });
    }

    public static void UseSampleBackgroundJobs(this WebApplication app)
    {
        app.MapBackgroundWorkerDashboard("/hangfire", app.Services);

        var group = app.MapGroup("/background-jobs");

        // Enqueued at once, or scheduled after delaySeconds; the job reads back the correlation id it was given.
        group.MapPost("/echo", (string note, Guid? correlationId, int? delaySeconds, IBackgroundWorker worker, SampleJobs jobs) =>
        {
            var info = new SampleJobInfo { CorrelationId = correlationId };
            // A null, zero or negative delay enqueues the job at once; for example, delaySeconds=5
            // schedules it five seconds later.
            var jobId = delaySeconds is > 0
                ? worker.Schedule(() => jobs.Echo(note, info), TimeSpan.FromSeconds(delaySeconds.Value))
                : worker.Enqueue(() => jobs.Echo(note, info));
            return new { jobId };
        });

        // Runs on the API job runner: a bad request (note "fail") becomes the job's error response.
        group.MapPost("/api", (string note, IBackgroundWorker worker, SampleJobs jobs) =>
            new { jobId = worker.Enqueue(() => jobs.Api(note, new SampleApiJobInfo())) });

        // OnlyOnSucceededState: the continuation runs only if the parent job succeeds, not if it
        // fails or is deleted.
        group.MapPost("/{jobId}/continuation", (string jobId, string note, IBackgroundWorker worker, SampleJobs jobs) =>
            new { jobId = worker.ContinueJobWith(jobId, () => jobs.Echo(note, new SampleJobInfo()), BackgroundJobContinuationOptions.OnlyOnSucceededState) });

        // Jobs gathered first and sent together.
        group.MapPost("/queued", async ([Microsoft.AspNetCore.Mvc.FromQuery] string[] note, IBackgroundWorkerQueue queue, SampleJobs jobs, CancellationToken cancellationToken) =>
        {
            // Jobs are only gathered here, and Send submits them together; with no note values,
            // nothing is queued and Send is still called.
            foreach (var text in note)
                await queue.Queue(() => jobs.Echo(text, new SampleJobInfo()), cancellationToken);
            return new { jobIds = await queue.Send(cancellationToken) };
        });

        // The value is stored in serialized form, and the GET below reads it back typed as string.
        group.MapPut("/{jobId}/parameters/{name}", (string jobId, string name, string value, IBackgroundWorker worker) =>
            worker.SetJobParameter(jobId, name, SerializationHelper.Serialize(value)));
        group.MapGet("/{jobId}/parameters/{name}", (string jobId, string name, IBackgroundWorker worker) =>
            new { value = worker.GetJobParameter<string>(jobId, name) });

        group.MapGet("/{jobId}", async (string jobId, IBackgroundWorker worker, CancellationToken cancellationToken) =>
        {
            var status = await worker.GetWorkerStatus(jobId, cancellationToken);
            return new
            {
                status = status.ToString(),
                result = status == BackgroundWorkerStatus.Succeeded ? JsonNode.Parse(await worker.GetWorkerResult(jobId, cancellationToken)) : null
            };
        });

        // kind: semaphore (one at a time), mutex, or window (one start per 3 seconds).
        group.MapPost("/throttled", (string kind, int count, IBackgroundWorker worker, SampleJobs jobs) =>
        {
            var info = new SampleThrottledJobInfo();
            // Any kind other than "semaphore" or "window" falls to the mutex case, which registers
            // nothing and only names the mutex.
            switch (kind)
            {
                case "semaphore":
                    // The semaphore has a limit of 1, so the enqueued jobs run one after another.
                    worker.AddOrUpdateSemaphore("sample-semaphore", 1, "one sample job at a time");
                    info.SemaphoreId = "sample-semaphore";
                    break;
                case "window":
                    worker.AddOrUpdateSlidingWindow("sample-window", 1, TimeSpan.FromSeconds(3), 3, "one sample job per 3 seconds");
                    info.SlidingWindowId = "sample-window";
                    break;
                default:
                    info.MutexId = "sample-mutex";
                    break;
            }

            // All the jobs share one info object and so the same throttle id; count 0 gives an
            // empty list, and a negative count makes Range throw.
            return new { jobIds = Enumerable.Range(0, count).Select(_ => worker.Enqueue(() => jobs.Throttled(info))).ToList() };
        });

        // One job per item, and a job that continues the batch once all of them succeeded.
        group.MapPost("/batches", (int items, IBackgroundWorker worker, SampleJobs jobs) =>
        {
            // The cast selects BatchItem as the per-item delegate; items=3 makes jobs for 1, 2 and
            // 3, and items=0 makes none.
            var (batchId, jobIds) = worker.EnqueueBatch(Enumerable.Range(1, items), (Func<int, SampleBatchJobInfo, Task<SampleJobResult>>)jobs.BatchItem,
                "sample batch", new SampleBatchJobInfo());
            // The continuation's note includes the batch id, so the Echo result shows which batch
            // it followed.
            var continuationId = worker.ContinueBatchWith(batchId, () => jobs.Echo("batch " + batchId + " done", new SampleJobInfo()));
            return new { batchId, jobIds, continuationId };
        });

        group.MapPost("/batches/{batchId}/cancel", async (string batchId, IBackgroundWorker worker) => new { cancelled = await worker.CancelBatchJob(batchId) });

        group.MapGet("/recurring", (JobStorage storage) =>
        {
            // Reads straight from Hangfire storage; the connection is disposed when the handler
            // returns.
            using var connection = storage.GetConnection();
            return connection.GetRecurringJobs().Select(job => new { job.Id, job.Cron, job.Queue, job.NextExecution });
        });
    }
}

/// <summary>
/// The sample's response type for the API job runner's error results (one type for every kind of error).
/// </summary>
public class SampleJobResponse
{
    public string? Message { get; set; }
    public Guid? ErrorCode { get; set; }
}

/// <summary>
/// The host's unit of work, as small as the API job runner needs: it keeps no data, and its save hands the direct
/// events (the jobs' worker statuses) to the sample's <see cref="IDirectEventDispatcher"/>.
/// </summary>
public class SampleUnitOfWork(IDirectEventDispatcher directEventDispatcher) : IUnitOfWork
{
    /// <summary>
    /// Each scope's instance keeps its own lists; only the direct events are ever emptied, and that
    /// happens in SaveChangesAsync.
    /// </summary>
    private readonly List<IDomainEvent> _domainEvents = [];
    private readonly List<IDirectEvent> _directEvents = [];
    private readonly List<IIntegrationEvent> _integrationEvents = [];

    public Guid Id { get; } = Guid.NewGuid();
    public IEnumerable<IDomainEvent> DomainEvents => _domainEvents;
    public IEnumerable<IDirectEvent> DirectEvents => _directEvents;
    public IEnumerable<IIntegrationEvent> IntegrationEvents => _integrationEvents;

    /// <summary>
    /// These return the first or every event of the requested type, in the order the events were
    /// added.
    /// </summary>
    public T? GetDomainEvent<T>() where T : IDomainEvent => _domainEvents.OfType<T>().FirstOrDefault();
    public List<T> GetDomainEvents<T>() where T : IDomainEvent => _domainEvents.OfType<T>().ToList();
    public T? GetDirectEvent<T>() where T : IDirectEvent => _directEvents.OfType<T>().FirstOrDefault();
    public List<T> GetDirectEvents<T>() where T : IDirectEvent => _directEvents.OfType<T>().ToList();
    public T? GetIntegrationEvent<T>() where T : IIntegrationEvent => _integrationEvents.OfType<T>().FirstOrDefault();
    public List<T> GetIntegrationEvents<T>() where T : IIntegrationEvent => _integrationEvents.OfType<T>().ToList();

    public void AddDomainEvent(IDomainEvent eventItem) => _domainEvents.Add(eventItem);
    public void AddDirectEvent(IDirectEvent eventItem) => _directEvents.Add(eventItem);
    public void AddIntegrationEvent(IIntegrationEvent eventItem) => _integrationEvents.Add(eventItem);

    public async Task<int> SaveChangesAsync(CancellationToken cancellationToken)
    {
        // The list is copied and cleared before dispatch; a direct event added during dispatch
        // stays for the next save instead of changing the list being looped over.
        var directEvents = _directEvents.ToList();
        _directEvents.Clear();
        foreach (var directEvent in directEvents)
            await directEventDispatcher.DispatchAsync(directEvent, cancellationToken);

        // Always returns 0; the domain and integration events are neither dispatched nor cleared
        // here.
        return 0;
    }
}

/// <summary>
/// One instance per DI scope, so a job shows which scope it ran in.
/// </summary>
public class SampleJobScope
{
    /// <summary>
    /// Fixed when the scope creates the instance, so every job run in the same scope reports the
    /// same id.
    /// </summary>
    public Guid Id { get; } = Guid.NewGuid();
}

public record SampleJobResult(string Note, string? CorrelationId, Guid ScopeId, DateTime StartedAt, DateTime EndedAt);

public class SampleJobs(ICorrelationContextAccessor correlationContextAccessor, SampleJobScope scope)
{
    public Task<SampleJobResult> Echo(string note, SampleJobInfo info) => Run(note, TimeSpan.Zero);

    public async Task<SampleJobResult> Api(string note, SampleApiJobInfo info)
    {
        // Only the exact, case-sensitive note "fail" throws; any other note runs as Echo does.
        if (note == "fail")
            throw new BadRequestException("The sample API job was asked to fail.");
        return await Run(note, TimeSpan.Zero);
    }

    /// <summary>
    /// Lasts one second, so the StartedAt and EndedAt times show whether throttled jobs overlapped.
    /// </summary>
    public Task<SampleJobResult> Throttled(SampleThrottledJobInfo info) => Run("throttled", TimeSpan.FromSeconds(1));

    /// <summary>
    /// Each item takes 300 ms; the note carries the item number, for example "item 2".
    /// </summary>
    public Task<SampleJobResult> BatchItem(int item, SampleBatchJobInfo info) => Run("item " + item, TimeSpan.FromMilliseconds(300));

    private async Task<SampleJobResult> Run(string note, TimeSpan duration)
    {
        var startedAt = DateTime.UtcNow;
        await Task.Delay(duration);
        // Times are UTC; the correlation id is null when no correlation context is in effect where
        // the job runs.
        return new SampleJobResult(note, correlationContextAccessor.CorrelationContext?.CorrelationId, scope.Id, startedAt, DateTime.UtcNow);
    }
}

public class SampleJobInfo : IBackgroundJobInfo
{
    public Guid? CorrelationId { get; set; }
    public string WorkerJobId { get; set; } = string.Empty;

    /// <summary>
    /// Every sample job runs on the default queue, has no id of its own and allows concurrent runs.
    /// </summary>
    public string GetQueueName() => BackgroundWorkerQueues.Default;

    /// <summary>
    /// Returns the same instance, so the caller can keep chaining calls on it.
    /// </summary>
    public IBackgroundJobInfo SetCorrelationId(Guid correlationId)
    {
        CorrelationId = correlationId;
        return this;
    }

    public Guid? GetJobId() => null;

    public bool GetDisallowConcurrentExecution() => false;
}

public class SampleApiJobInfo : SampleJobInfo, IApiBackgroundJobInfo
{
}

public class SampleThrottledJobInfo : SampleJobInfo, IThrottledBackgroundJobInfo
{
    public string? SemaphoreId { get; set; }
    public string? MutexId { get; set; }
    public string? SlidingWindowId { get; set; }

    /// <summary>
    /// Only the id that /throttled set is non-null; the other two getters return null, for example
    /// both the mutex and window ids for "semaphore".
    /// </summary>
    public string GetSemaphoreId() => SemaphoreId!;
    public string GetMutexId() => MutexId!;
    public string GetSlidingWindowId() => SlidingWindowId!;
    /// <summary>
    /// When a throttling limit is reached, the job is tried again one second later.
    /// </summary>
    public TimeSpan GetThrottlingLimitExceededRetryDelay() => TimeSpan.FromSeconds(1);
}

public class SampleBatchJobInfo : SampleJobInfo, IBatchBackgroundJobInfo
{
    public string BatchId { get; set; } = string.Empty;
    public List<KeyValuePair<string, string>> JobParameters { get; set; } = new();

    public IBatchBackgroundJobInfo SetBatchId(string batchId)
    {
        BatchId = batchId;
        return this;
    }

    public IBatchBackgroundJobInfo AddOrUpdateJobParameter(string key, string value)
    {
        // Removing first keeps keys unique: adding ("a","1") and then ("a","2") leaves the single
        // pair ("a","2") at the end of the list.
        JobParameters.RemoveAll(i => i.Key == key);
        JobParameters.Add(new KeyValuePair<string, string>(key, value));
        return this;
    }

    public IEnumerable<KeyValuePair<string, string>> GetExtraParameters() => JobParameters;
}
