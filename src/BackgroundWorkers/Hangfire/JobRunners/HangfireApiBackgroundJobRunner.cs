/*
 * Runs Hangfire jobs that do API-style work for a client and reports their progress as worker
 * status events. Perform settles on a correlation id and sends a Processing status at once. It
 * then runs the job through Hangfire's stock performer and parks the final Succeeded or Failed
 * status in a static map keyed by job id. ChangeState lets the base state changer run first and
 * only then flushes that parked status, so the final event follows the state transition. Custom
 * exceptions become typed error responses returned as the job result, other exceptions are
 * rethrown, and a job with no ClientId parameter sends no events.
 */
using Weltetor.Wildcat.Shared.BackgroundWorkers.Events;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Hangfire.Extensions;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Models;
using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.Metrics;
using Weltetor.Wildcat.Shared.Metrics.Counters;
using Weltetor.Wildcat.Shared.Metrics.Gauges;
using Weltetor.Wildcat.Shared.Middlewares.Helpers;
using Weltetor.Wildcat.Shared.Models;
using Weltetor.Wildcat.Shared.Models.ClientContexts;
using Weltetor.Wildcat.Shared.Services;
using Weltetor.Wildcat.Shared.Services.ClientContexts;
using Weltetor.Wildcat.Shared.Telemetry.BackgroundJobs;
using Hangfire;
using Hangfire.Annotations;
using Hangfire.Client;
using Hangfire.Common;
using Hangfire.Server;
using Hangfire.States;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Hangfire.JobRunners;

/// <summary>
/// The type parameters are the response types that HandlerError deserializes an error into; each
/// must derive from TBaseResponse, which is what that conversion returns.
/// </summary>
public class HangfireApiBackgroundJobRunner<TBaseResponse, TBadRequestResponse, TRequestErrorResponse, TLockedResponse, TNotFoundResponse, TGenericNotFoundResponse>
        : HangfireJobRunnerBase
    where TBaseResponse : class
    where TBadRequestResponse : TBaseResponse
    where TRequestErrorResponse : TBaseResponse
    where TLockedResponse : TBaseResponse
    where TNotFoundResponse : TBaseResponse
    where TGenericNotFoundResponse : TBaseResponse
{
    /// <summary>
    /// Reflection cache for GetStatusCode, one entry per result type; a type without a public
    /// StatusCode property is stored as null, so the lookup is not repeated for it.
    /// </summary>
    private static readonly ConcurrentDictionary<Type, PropertyInfo?> StatusCodeProperties = new();
    /// <summary>
    /// Final statuses waiting for the next ChangeState of their job, keyed by job id. Being static,
    /// it is shared by every instance of the same closed generic type, so a status queued by one
    /// instance can be flushed through another.
    /// </summary>
    private static readonly ConcurrentDictionary<string, PendingWorkerStatus> PendingWorkerStatuses = new();

    private readonly ILogger _logger;
    private readonly IServiceProvider _serviceProvider;
    private readonly IXCorrelationIdProvider _xCorrelationIdProvider;
    private readonly IBackgroundJobPerformer _innerPerformer;
    /// <summary>
    /// Log levels are read once here so Perform can skip building debug and verbose arguments, such
    /// as serializing the whole result, when those levels are off.
    /// </summary>
    private readonly bool _willLogDebug;
    private readonly bool _willLogVerbose;
    private readonly IGauge? _jobGauge;
    private readonly ICounter? _jobSuccessCounter;
    private readonly ICounter? _jobFailureCounter;

    public HangfireApiBackgroundJobRunner(
        [NotNull] IJobFilterProvider filterProvider,
        [NotNull] JobActivator activator,
        IMetricsManager? metricsManager,
        ILogger logger,
        IServiceProvider serviceProvider,
        IXCorrelationIdProvider xCorrelationIdProvider,
        IOptions<BackgroundJobSettings> options)
        : base(logger, filterProvider, options.Value)
    {
        _logger = logger;
        _serviceProvider = serviceProvider;
        _xCorrelationIdProvider = xCorrelationIdProvider;
        _willLogDebug = _logger.IsEnabled(Serilog.Events.LogEventLevel.Debug);
        _willLogVerbose = _logger.IsEnabled(Serilog.Events.LogEventLevel.Verbose);
        // Hangfire's stock performer invokes the job with its filters; this class only wraps that
        // call.
        _innerPerformer = new BackgroundJobPerformer(filterProvider, activator);
        // Metrics are optional: with no manager, or with a metric of another kind under the name,
        // the field stays null and the matching Get method returns null.
        _jobGauge = metricsManager?.GetMetric("hangfire_current_api_jobs") as IGauge;
        _jobSuccessCounter = metricsManager?.GetMetric("hangfire_api_jobs_success_count") as ICounter;
        _jobFailureCounter = metricsManager?.GetMetric("hangfire_api_jobs_failure_count") as ICounter;
    }

    public override object Perform(PerformContext context)
    {
        // The registration only logs and does not stop the job. It is disposed when Perform ends,
        // so a shutdown after the job has finished is not reported against this job.
        using var shutdownRegistration = context.CancellationToken.ShutdownToken.Register(() =>
        {
            _logger.Error(
                "Hangfire job cancellation token cancelled for job {BackgroundJobId} executing in server {ServerId}",
                context.BackgroundJob.Id,
                context.ServerId);
        });

        // A job that already carries a correlation id keeps it; otherwise a new one is made. Both
        // the ambient provider and the job context receive it, so code run by the job and these
        // log properties share one value.
        var xCorrelationId = context.GetCorrelationId() ?? Guid.NewGuid();

        _xCorrelationIdProvider.SetCorrelationId(xCorrelationId);
        context.SetCorrelationId(xCorrelationId);

        using (Serilog.Context.LogContext.PushProperty("XCorrelationId", xCorrelationId))
        using (Serilog.Context.LogContext.PushProperty("BackgroundJobId", context.BackgroundJob.Id))
        using (Serilog.Context.LogContext.PushProperty("ServerId", context.ServerId))
        {
            // Declared outside the try so the catch blocks can use it; if reading the parameter
            // throws, it stays null and no Failed status is queued.
            Guid? clientId = null;

            var backgroundJobId = context.BackgroundJob.Id;
            var jobType = context.BackgroundJob.Job.Type.Name;
            // The first argument implementing IClientContext, if any, is replayed into each
            // status-sending scope so the event is raised under that client's context.
            var clientContext = context.BackgroundJob.Job.Args
                .FirstOrDefault(a => a is IClientContext) as IClientContext;

            using var rootActivityScope = HangfireTelemetry.StartJobActivity(jobType, context.BackgroundJob.Id, xCorrelationId, context.GetTraceParent());

            try
            {
                var stopwatch = Stopwatch.StartNew();

                clientId = context.GetJobParameter<Guid?>("ClientId");

                // Processing is written immediately, before the job body runs; only the final
                // statuses wait for ChangeState.
                UpdateWorkerStatus(backgroundJobId, clientId, xCorrelationId, clientContext, BackgroundWorkerStatus.Processing);

                var result = _innerPerformer.Perform(context);

                stopwatch.Stop();

                // Queued, not sent: it goes out the next time ChangeState runs for this job id. A
                // later queue for the same id overwrites this entry.
                QueueWorkerStatus(backgroundJobId, clientId, xCorrelationId, clientContext, BackgroundWorkerStatus.Succeeded);

                if (_willLogDebug)
                    _logger.Debug(
                        "{HangfireJob} succeeded in {TotalMilliseconds}ms with status {ResultStatusCode}",
                        jobType,
                        stopwatch.ElapsedMilliseconds,
                        GetStatusCode(result));
                if (_willLogVerbose)
                    _logger.Verbose("{HangfireJob} result {Result}", jobType, JsonConvert.SerializeObject(result));

                return result;
            }
            catch (Exception ex) when (ex.GetBaseException().GetRelevantException().GetType().IsAssignableTo(typeof(CustomException)))
            {
                _logger.Warning(ex, "{HangfireJob} {HangfireJobId} failed with custom exception",
                    context.BackgroundJob.Job.Type.Name,
                    context.BackgroundJob.Id);
                QueueWorkerStatus(backgroundJobId, clientId, xCorrelationId, clientContext, BackgroundWorkerStatus.Failed);

                var relevantException = ex.GetBaseException().GetRelevantException();
                // ExceptionHandlerHelper renders the exception to a string, and HandlerError
                // deserializes it into the matching response type. The job therefore ends without
                // an exception, and HangfireJobRunners counts it as a success.
                var result = ExceptionHandlerHelper.GetResult(relevantException);
                return HandlerError(relevantException, result, context);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "{HangfireJob} {HangfireJobId} failed", context.BackgroundJob.Job.Type.Name, context.BackgroundJob.Id);
                QueueWorkerStatus(backgroundJobId, clientId, xCorrelationId, clientContext, BackgroundWorkerStatus.Failed);

                // Rethrown so Hangfire's own failure and retry handling still sees the exception;
                // the Failed status is queued either way.
                throw;
            }
        }
    }

    /// <summary>
    /// The state change runs before the flush, so a queued final status is sent only after the new
    /// state has been applied; if the changer throws, the status stays queued.
    /// </summary>
    public override IState ChangeState(StateChangeContext context)
    {
        var state = base.ChangeState(context);

        SendCommittedWorkerStatus(context.BackgroundJobId);

        return state;
    }

    /// <summary>
    /// The entry is removed before sending, so each queued status goes out at most once however
    /// many state changes follow; a null id or an id with nothing queued does nothing. The log
    /// properties are pushed again because this runs outside Perform's logging scope.
    /// </summary>
    public void SendCommittedWorkerStatus(string? backgroundJobId)
    {
        if (backgroundJobId is null)
            return;

        if (!PendingWorkerStatuses.TryRemove(backgroundJobId, out var pendingWorkerStatus))
            return;

        using (Serilog.Context.LogContext.PushProperty("XCorrelationId", pendingWorkerStatus.CorrelationId))
        using (Serilog.Context.LogContext.PushProperty("BackgroundJobId", backgroundJobId))
            UpdateWorkerStatus(
                backgroundJobId,
                pendingWorkerStatus.ClientId,
                pendingWorkerStatus.CorrelationId,
                pendingWorkerStatus.ClientContext,
                pendingWorkerStatus.Status);
    }

    public override IGauge? GetJobGauge() => _jobGauge;
    public override ICounter? GetJobSuccessCounter() => _jobSuccessCounter;
    public override ICounter? GetJobFailureCounter() => _jobFailureCounter;

    /// <summary>
    /// Reads a public instance StatusCode from the result by reflection, for the debug log only.
    /// Only a boxed int gives a number; a missing property or a value of any other type gives null.
    /// </summary>
    private static int? GetStatusCode(object? result)
    {
        if (result is null)
            return null;

        var property = StatusCodeProperties.GetOrAdd(result.GetType(), type => type.GetProperty("StatusCode", BindingFlags.Instance | BindingFlags.Public));

        return property?.GetValue(result) as int?;
    }

    /// <summary>
    /// A job without a client id queues nothing, matching UpdateWorkerStatus, which sends nothing
    /// for such jobs.
    /// </summary>
    private static void QueueWorkerStatus(string jobId, Guid? clientId, Guid xCorrelationId, IClientContext? clientContext, BackgroundWorkerStatus status)
    {
        if (clientId.HasValue)
            PendingWorkerStatuses[jobId] = new PendingWorkerStatus(clientId.Value, xCorrelationId, clientContext, status);
    }

    /// <summary>
    /// Tests the exception against each known type in order and deserializes the result string into
    /// the matching response type; for example, a LockedException yields a TLockedResponse. A
    /// CustomException matching no branch throws ArgumentOutOfRangeException, which escapes Perform
    /// after the Failed status was already queued.
    /// </summary>
    private TBaseResponse? HandlerError(Exception ex,
        string result,
        PerformContext context)
    {
        if (ex is BadRequestException badRequestException)
        {
            _logger.Warning(ex, "{HangfireJob} got bad request exception: {@BadRequestException}", context.BackgroundJob.Job.Type.Name,
                new
                {
                    badRequestException.ErrorCode,
                    badRequestException.AdditionalData
                });

            return JsonConvert.DeserializeObject<TBadRequestResponse>(result);
        }
        if (ex is RequestException requestException)
        {
            _logger.Warning(ex, "{HangfireJob} got request ({ResponseCode}) exception: {@RequestException}", context.BackgroundJob.Job.Type.Name,requestException.ResponseCode, requestException.Data);

            return JsonConvert.DeserializeObject<TRequestErrorResponse>(result);
        }
        if (ex is LockedException lockedException)
        {
            _logger.Warning(ex, "{HangfireJob} got locked exception: {@LockedException}", context.BackgroundJob.Job.Type.Name,
                new
                {
                    lockedException.ObjectId,
                    lockedException.ObjectType,
                    lockedException.Timeout
                });

            return JsonConvert.DeserializeObject<TLockedResponse>(result);
        }
        if (ex is NotFoundException notFoundException)
        {
            _logger.Warning(ex, "{HangfireJob} got not found exception: {@NotFoundException}", context.BackgroundJob.Job.Type.Name,
                new
                {
                    notFoundException.ErrorCode,
                    notFoundException.Message
                });

            return JsonConvert.DeserializeObject<TNotFoundResponse>(result);
        }

        // An open generic type cannot be tested with an is pattern, so the exception's generic
        // type definition is compared with NotFoundException<> instead.
        if (ex.GetType().IsGenericType && ex.GetType().GetGenericTypeDefinition() == typeof(NotFoundException<>))
        {
            _logger.Warning(ex, "{HangfireJob} got not found exception: {@NotFoundException}", context.BackgroundJob.Job.Type.Name, new { Message = (ex as CustomException)?.Message });

            return JsonConvert.DeserializeObject<TGenericNotFoundResponse>(result);
        }

        throw new ArgumentOutOfRangeException(ex.GetType().FullName);
    }

    /// <summary>
    /// Sends one status event in a new DI scope, so the unit of work, correlation context and
    /// client context belong to this send only. Every failure is logged and swallowed, so a status
    /// that cannot be sent never changes the job's outcome.
    /// </summary>
    private void UpdateWorkerStatus(string jobId, Guid? clientId, Guid xCorrelationId, IClientContext? clientContext, BackgroundWorkerStatus status)
    {
        if (!clientId.HasValue)
            return;

        try
        {
            using (var scope = _serviceProvider.CreateScope())
            {
                var unitOfWork = scope.ServiceProvider.GetService<IUnitOfWork>()!;
                var correlationContextAccessor = scope.ServiceProvider.GetService<CorrelationId.Abstractions.ICorrelationContextFactory>()!;

                // The new scope's correlation context is seeded with the job's id under the
                // X-Correlation-ID header name, so the event carries the same id as the job's
                // logs.
                correlationContextAccessor.Create(xCorrelationId.ToString(), "X-Correlation-ID");

                if (clientContext is not null)
                    scope.ServiceProvider.GetService<IClientContextFactory>()!.Create(clientContext);

                unitOfWork.AddDirectEvent(new BackgroundWorkerStatusDirectEvent(jobId, status, clientId.Value, xCorrelationId));
                // Blocked on synchronously because Perform and ChangeState, its callers, are
                // synchronous.
                unitOfWork.SaveChangesAsync(default).GetAwaiter().GetResult();
            }

            if (_willLogDebug)
                _logger.Debug("Sent worker status {BackgroundWorkerStatus} to client {ClientId}", status, clientId.Value);
        }
        catch (ObjectDisposedException)
        {
            // A disposed service provider is logged as a warning without the exception, unlike the
            // other failures below.
            _logger.Warning("The AutofacServiceProvider is disposed.");
        }
        catch (Exception e)
        {
            _logger.Error(e,"Could not send worker status {BackgroundWorkerStatus} to client {ClientId}", status, clientId.Value);
        }
    }
}

/// <summary>
/// Immutable record of what UpdateWorkerStatus needs, held between Perform and the later
/// ChangeState that sends it.
/// </summary>
internal sealed class PendingWorkerStatus
{
    public PendingWorkerStatus(Guid clientId, Guid correlationId, IClientContext? clientContext, BackgroundWorkerStatus status)
    {
        ClientId = clientId;
        CorrelationId = correlationId;
        ClientContext = clientContext;
        Status = status;
    }

    public Guid ClientId { get; }
    public Guid CorrelationId { get; }
    public IClientContext? ClientContext { get; }
    public BackgroundWorkerStatus Status { get; }
}
