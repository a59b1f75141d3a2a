/*
 * Runs ordinary Hangfire jobs with correlation ids, logging context and tracing, but without
 * client status events. Perform records the attempt number, settles on a correlation id, starts a
 * telemetry activity named after the job, and delegates to Hangfire's stock performer. A failure
 * marks the activity as errored, goes through the base class's HandleError, and is rethrown so
 * Hangfire's retry handling still applies.
 */
using Weltetor.Wildcat.Shared.BackgroundWorkers.Hangfire.Extensions;
using Weltetor.Wildcat.Shared.Metrics;
using Weltetor.Wildcat.Shared.Metrics.Counters;
using Weltetor.Wildcat.Shared.Metrics.Gauges;
using Weltetor.Wildcat.Shared.Models;
using Weltetor.Wildcat.Shared.Services;
using Weltetor.Wildcat.Shared.Telemetry.BackgroundJobs;
using Hangfire;
using Hangfire.Annotations;
using Hangfire.Common;
using Hangfire.Server;
using Microsoft.Extensions.Options;
using Serilog;
using System;
using System.Diagnostics;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Hangfire.JobRunners;

public class HangfireBackgroundJobRunner : HangfireJobRunnerBase
{
    private readonly ILogger _logger;
    private readonly IXCorrelationIdProvider _xCorrelationIdProvider;
    private readonly IBackgroundJobPerformer _innerPerformer;
    private readonly bool _willLogVerbose;
    private readonly IGauge? _hangfireJobGauge;
    private readonly ICounter? _hangfireJobSuccessCounter;
    private readonly ICounter? _hangfireJobFailureCounter;

    public HangfireBackgroundJobRunner(
        [NotNull] IJobFilterProvider filterProvider,
        [NotNull] JobActivator activator,
        IMetricsManager? metricsManager,
        ILogger logger,
        IXCorrelationIdProvider xCorrelationIdProvider,
        IOptions<BackgroundJobSettings> options)
        : base(logger, filterProvider, options.Value)
    {
        _logger = logger;
        _xCorrelationIdProvider = xCorrelationIdProvider;
        _willLogVerbose = _logger.IsEnabled(Serilog.Events.LogEventLevel.Verbose);
        _innerPerformer = new BackgroundJobPerformer(filterProvider, activator);
        _hangfireJobGauge = metricsManager?.GetMetric("hangfire_current_background_jobs") as IGauge;
        _hangfireJobSuccessCounter = metricsManager?.GetMetric("hangfire_background_jobs_success_count") as ICounter;
        _hangfireJobFailureCounter = metricsManager?.GetMetric("hangfire_background_jobs_failure_count") as ICounter;
    }

    public override object Perform(PerformContext context)
    {
        // Only logs a warning when the server's shutdown token fires mid-job; the job itself is
        // not cancelled here.
        using var shutdownRegistration = context.CancellationToken.ShutdownToken.Register(() =>
        {
            _logger.Warning(
                "Hangfire job cancellation token cancelled for job {BackgroundJobId} executing in server {ServerId}",
                context.BackgroundJob.Id,
                context.ServerId);
        });

        // The current retry count and configured maximum are handed to the base class before any
        // other work.
        SetJobAttempt(context.GetRetryCount(), context.GetMaxRetryAttempts());

        // An existing correlation id on the job is reused, otherwise a new one is generated; the
        // provider and the job context both receive it.
        var xCorrelationId = context.GetCorrelationId() ?? Guid.NewGuid();

        _xCorrelationIdProvider.SetCorrelationId(xCorrelationId);
        context.SetCorrelationId(xCorrelationId);

        // These using declarations keep the properties on every log line until Perform returns,
        // including the verbose line in the finally block.
        using var _1 = Serilog.Context.LogContext.PushProperty("XCorrelationId", xCorrelationId);
        using var _2 = Serilog.Context.LogContext.PushProperty("BackgroundJobId", context.BackgroundJob.Id);
        using var _3 = Serilog.Context.LogContext.PushProperty("ServerId", context.ServerId);

        var stopwatch = Stopwatch.StartNew();
        // A type name stored on the job wins; the job's CLR type name is the fallback when that is
        // null or empty.
        var jobType = string.IsNullOrEmpty(context.GetTypeName()) ? context.BackgroundJob.Job.Type.Name : context.GetTypeName();

        using var rootActivityScope = HangfireTelemetry.StartJobActivity(jobType, context.BackgroundJob.Id, xCorrelationId, context.GetTraceParent());

        try
        {
            var result = _innerPerformer.Perform(context);

            stopwatch.Stop();

            return result;
        }
        catch (Exception ex)
        {
            // The activity may be null, so the error status and exception are recorded only when
            // one exists.
            rootActivityScope.Activity?.SetStatus(ActivityStatusCode.Error, ex.Message);
            rootActivityScope.Activity?.AddException(ex);
            HandleError(jobType, ex);

            throw;
        }
        finally
        {
            // Runs on success and on failure; after a failure the stopwatch was never stopped, so
            // the elapsed time is read at this point.
            if (_willLogVerbose)
                _logger.Verbose("{HangfireJob} ended at {UtcDateTime}. Took {TotalMilliseconds}ms", jobType, DateTime.UtcNow, stopwatch.ElapsedMilliseconds);
        }
    }

    public override IGauge? GetJobGauge() => _hangfireJobGauge;
    public override ICounter? GetJobSuccessCounter() => _hangfireJobSuccessCounter;
    public override ICounter? GetJobFailureCounter() => _hangfireJobFailureCounter;
}
