/*
 * Hooks into Hangfire job creation, execution, state election and state application. On creation
 * it stamps job parameters: a custom job id, then client id, retry flag, correlation id and type
 * name for requests that carry a clientid header. It then adds type name, correlation id and extra
 * parameters from an IBackgroundJobInfo argument, and finally a W3C trace parent. Before each
 * execution it writes the Hangfire id onto the argument and raises a run counter. State election
 * uses that counter to fail retries of request-handler jobs, may replace a final failure with a
 * configured state, and reschedules enqueued jobs that have a start delay. When a state is
 * applied, the job's expiration is taken from BackgroundJobSettings. Services are resolved from
 * the injected provider on each call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using CorrelationId.Abstractions;
using Hangfire;
using MediatR;
using Serilog;
using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Hangfire.Extensions;
using Weltetor.Wildcat.Shared.Models;
using Weltetor.Wildcat.Shared.Services;
using Hangfire.Client;
using Hangfire.States;
using Hangfire.Storage;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Attributes;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Hangfire.Filters;

/// <summary>
/// A client and server filter for global configuration.
/// </summary>
public class HangfireJobInterceptorFilter : IClientFilter, global::Hangfire.Server.IServerFilter, IElectStateFilter, IApplyStateFilter
{
    // If a job is scheduled to start within this tolerance, don't override its enqueued state.
    public static readonly TimeSpan ScheduledStartTolerance = TimeSpan.FromSeconds(1);


    /// <summary>
    /// Services such as settings, logger and correlation accessors are looked up through this
    /// provider at call time, not held as fields.
    /// </summary>
    private readonly IServiceProvider _serviceProvider;
    /// <summary>
    /// Holds open generic type definitions; a job type is blocked when it equals one of them or
    /// implements a generic interface whose definition is listed.
    /// </summary>
    private readonly IList _retryBlockedTypes = new List<Type>
    {
        typeof(IRequestHandler<,>),
        typeof(IRequestHandler<>)
    };

    /// <summary>
    /// Constructor
    /// </summary>
    public HangfireJobInterceptorFilter(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    /// <inheritdoc />
    public void OnCreating(CreatingContext creatingContext)
    {
        // Order matters: SetBackgroundJobParameters runs after SetApiJobParameters and always
        // rewrites the type name, and it also replaces the correlation id when the argument
        // carries one.
        SetCommonJobParameters(creatingContext);
        SetApiJobParameters(creatingContext);
        SetBackgroundJobParameters(creatingContext);
        SetTraceParameters(creatingContext);
    }

    /// <inheritdoc />
    public void OnCreated(CreatedContext createdContext)
    {
        // Quietly ignored
    }

    /// <inheritdoc />
    public void OnPerforming(global::Hangfire.Server.PerformingContext performingContext)
    {
        SetWorkerJobId(performingContext);

        // The counter is raised before the job body runs. Any later election of ProcessingState
        // for the same job therefore sees a positive count, and BlockRetry treats it as a retry.
        var runCount = performingContext.GetRunCount();
        performingContext.SetRunCount(++runCount);
    }

    /// <inheritdoc />
    public void OnPerformed(global::Hangfire.Server.PerformedContext filterContext)
    {
        // Quietly ignored
    }

    /// <inheritdoc />
    public void OnStateElection(ElectStateContext context)
    {
        // All three steps work on the same candidate state in sequence. A FailedState set by
        // BlockRetry is therefore also seen by OverrideFailedTransitionState, and only an
        // EnqueuedState left at the end can be delayed.
        BlockRetry(context);
        OverrideFailedTransitionState(context);
        DelayJobStart(context);
    }

    /// <inheritdoc />
    public void OnStateApplied(ApplyStateContext context, IWriteOnlyTransaction transaction)
    {
        // Runs for every applied state, so the expiration is recomputed on each transition.
        SetJobExpiration(context);
    }

    /// <inheritdoc />
    public void OnStateUnapplied(ApplyStateContext context, IWriteOnlyTransaction transaction)
    {
        // Quietly ignored
    }


    /// <summary>
    /// Returns null when there is no HTTP context accessor, no current request, a missing or blank
    /// clientid header, or a value that is not a Guid.
    /// </summary>
    private Guid? GetClientIdHeader()
    {
        var clientId = _serviceProvider
            .GetService<Microsoft.AspNetCore.Http.IHttpContextAccessor>()
            ?.HttpContext?.Request?.Headers["clientid"].ToString();

        if (string.IsNullOrWhiteSpace(clientId))
        {
            return null;
        }

        if (Guid.TryParse(clientId, out var result))
        {
            return result;
        }

        return null;
    }

    private void SetCommonJobParameters(CreatingContext creatingContext)
    {
        var attribute = creatingContext.Job.Args.Count <= 0
            ? null
            : creatingContext.Job.Args.FirstOrDefault(a => a is IBackgroundJobInfo);

        // Jobs without an IBackgroundJobInfo argument, or whose argument has no job id, keep
        // Hangfire's own id handling.
        if (attribute is not IBackgroundJobInfo backgroundJobInfo || backgroundJobInfo.GetJobId() == null)
            return;

        creatingContext.SetCustomJobId(backgroundJobInfo.GetJobId()!.Value);
    }

    private void SetApiJobParameters(CreatingContext creatingContext)
    {
        var clientId = GetClientIdHeader();
        // Jobs created outside an HTTP request carrying a valid clientid header get no client id,
        // retry flag, correlation id or type name from this step.
        if (clientId == null)
            return;

        creatingContext.SetClientId(clientId.Value);

        // Example: a job type implementing IRequestHandler<TRequest,TResponse> has the interface
        // definition IRequestHandler<,>, which is listed, so retry is stored as disabled.
        var retryEnabled = !(_retryBlockedTypes.Contains(creatingContext.Job.Type) ||
                           creatingContext.Job.Type.GetInterfaces()
                .Any(i => i.IsGenericType && _retryBlockedTypes.Contains(i.GetGenericTypeDefinition())));
        creatingContext.SetRetryEnabled(retryEnabled);

        var correlationContextAccessor = _serviceProvider.GetService<ICorrelationContextAccessor>();
        var apiCorrelationIdProvider = _serviceProvider.GetService<IXCorrelationIdProvider>();
        // The correlation id from the correlation context wins when it parses as a Guid. Otherwise
        // the X-correlation provider's id is used, and a fresh Guid when that is null too.
        var primaryCorrelationId = Guid.TryParse(correlationContextAccessor.CorrelationContext?.CorrelationId, out var apiCorrelationId)
            ? apiCorrelationId
            : apiCorrelationIdProvider.CorrelationId ?? Guid.NewGuid();

        creatingContext.SetCorrelationId(primaryCorrelationId);
        creatingContext.SetTypeName(creatingContext.Job.Type.Name);
    }


    private void SetTraceParameters(CreatingContext creatingContext)
    {
        var activity = Activity.Current;
        // Only W3C-format activities are recorded; hierarchical ids and the case with no current
        // activity add no trace parameter.
        if (activity is not { IdFormat: ActivityIdFormat.W3C })
            return;

        creatingContext.SetTraceParent(activity.Id); // Doesn't include [trace-flags]
    }

    /// <summary>
    /// Prepares job parameters based on the contents of the BackgroundWorkerExceptionRetry attribute value
    /// and sets it to the job creation context.
    /// </summary>
    /// <param name="creatingContext"></param>
    private void SetBackgroundJobParameters(CreatingContext creatingContext)
    {
        var attribute = creatingContext.Job.Args.Count <= 0
            ? null
            : creatingContext.Job.Args.FirstOrDefault(a => a is IBackgroundJobInfo);

        if (attribute is not IBackgroundJobInfo backgroundJobInfo)
        {
            // Jobs without an IBackgroundJobInfo argument are named by the CLR type whose method
            // the job invokes.
            creatingContext.SetTypeName(creatingContext.Job.Type.Name);
            return;
        }

        creatingContext.SetTypeName(backgroundJobInfo.GetTypeName());

        // An explicit correlation id on the argument overrides any id set from the HTTP request
        // earlier in OnCreating.
        if (backgroundJobInfo.CorrelationId.HasValue)
            creatingContext.SetCorrelationId(backgroundJobInfo.CorrelationId.Value);

        // Each extra parameter the argument supplies is stored as its own job parameter under its
        // key.
        foreach (var parameter in backgroundJobInfo.GetExtraParameters())
        {
            creatingContext.SetJobParameter(parameter.Key, parameter.Value);
        }
    }


    private void SetWorkerJobId(global::Hangfire.Server.PerformingContext filterContext)
    {
        var attribute = filterContext.BackgroundJob.Job.Args.Count <= 0
            ? null
            : filterContext.BackgroundJob.Job.Args.FirstOrDefault(a => a is IBackgroundJobInfo);

        if (attribute is not IBackgroundJobInfo backgroundJobInfo)
            return;

        // Lets the running job read its Hangfire job id from the argument object of this
        // execution.
        backgroundJobInfo.WorkerJobId = filterContext.BackgroundJob.Id;
    }


    /// <summary>
    /// Determines the job expiration to apply, when specific timeouts are specified,
    /// it gives precedence by job state and then by name and finally to the defaults.
    /// </summary>
    /// <param name="context"></param>
    private void SetJobExpiration(ApplyStateContext context)
    {
        var configuration = _serviceProvider
            .GetService<IOptions<BackgroundJobSettings>>()?
            .Value;

        // Without BackgroundJobSettings the expiration Hangfire already set is left as it is.
        if (configuration is null)
            return;

        var failboxTypeName = context.GetTypeName();
        // The first valid override in list order wins. Names containing * or ? are matched as
        // anchored patterns; for example "Import*" becomes ^Import.*$ and matches "ImportOrders",
        // while ? matches exactly one character. Other names must match exactly.
        var @override = configuration.Overrides?
            .FirstOrDefault(i =>
                    (i.TypeName.Contains('*') || i.TypeName.Contains('?')
                        ? Regex.IsMatch(failboxTypeName, "^"+Regex.Escape(i.TypeName).Replace("\\*", ".*").Replace("\\?",".")+"$")
                        : i.TypeName == failboxTypeName) && i.IsValid()
            );
        // An exception type name is only available for failed and deleted states; every other
        // state takes the success and default branches below.
        var failboxExceptionType = context.NewState switch
        {
            FailedState failed => failed.Exception.GetType().Name,
            DeletedState deleted => deleted.ExceptionInfo?.Type,
            _ => null
        };

        if (failboxExceptionType is not null)
        {
            // A per-exception setting in the override takes precedence over the override's general
            // DeleteOlderThan.
            var deleteOlderThan = (@override?.Exceptions?.GetValueOrDefault(failboxExceptionType))
                ?.DeleteOlderThan ?? @override?.DeleteOlderThan;

            if (deleteOlderThan != null)
            {
                context.JobExpirationTimeout = deleteOlderThan.Value;
                return;
            }
        }

        // Reached by any state without an exception-specific timeout, including failed states
        // whose override sets no DeleteOlderThan.
        if (@override?.DeleteSuccessfulOlderThan != null)
        {
            context.JobExpirationTimeout = @override.DeleteSuccessfulOlderThan.Value;
            return;
        }

        // Global defaults apply only to succeeded and failed states; any other state keeps the
        // timeout already on the context.
        context.JobExpirationTimeout = context.NewState switch
        {
            SucceededState when configuration.DeleteSuccessfulOlderThan != null => configuration.DeleteSuccessfulOlderThan.Value,
            FailedState when configuration.DeleteOlderThan != null => configuration.DeleteOlderThan.Value,
            _ => context.JobExpirationTimeout
        };
    }

    /// <summary>
    /// Blocks a job from being re-enqueued if it is not allowed to be retried.
    /// </summary>
    /// <param name="context"></param>
    private void BlockRetry(ElectStateContext context)
    {
        // Only acts when the job is about to start processing.
        if (context.CandidateState is not ProcessingState processingState)
            return;

        // is a retry?
        if (context.GetRunCount() > 0)
        {
            //are retries allowed?
            if (context.GetRetryEnabled() == false)
            {
                // The exception is not thrown; it is recorded in the FailedState, so the run ends
                // as failed instead of executing again.
                context.CandidateState = new FailedState(
                    new BadRequestException("Manual retry is not enabled for this job"),
                    processingState.ServerId
                );
            }
        }
    }

    /// <summary>
    /// Changes job exception state transition based on job exception settings.
    /// </summary>
    /// <param name="context"></param>
    private void OverrideFailedTransitionState(ElectStateContext context)
    {
        var configuration = _serviceProvider
            .GetService<IOptions<BackgroundJobSettings>>()?
            .Value;

        // Acts only on a final failure, once the configured retry attempts are used up.
        if (context.CandidateState is not FailedState failed || configuration is null ||
            !context.IsRetryAttemptsExceeded())
        {
            // The configuration is not set, or the failure does not such transition or the retries have not been exceeded yet.
            return; // exit
        }

        var logger = _serviceProvider
            .GetService<ILogger>()
            .ForContext<HangfireJobInterceptorFilter>();


        var failboxTypeName = context.GetTypeName();
        // Unlike SetJobExpiration, override type names are compared exactly here, so wildcard
        // entries never match in this step.
        var @override = configuration.Overrides?
            .FirstOrDefault(i => i.TypeName == failboxTypeName && i.IsValid());

        if (@override == null)
            return;

        // Exceptions are keyed by the short type name of the thrown exception; a matching entry
        // without a TransitionState leaves the failure unchanged.
        if (@override.Exceptions.TryGetValue(failed.Exception.GetType().Name, out var transition))
        {
            if (transition.TransitionState.HasValue)
            {
                logger.Debug(
                    "A valid override setting for transition is found for type {FailboxTypeName}, configured to transition to: {FailboxDeleteOrderThan}.",
                    failboxTypeName, transition.TransitionState.Value.ToString());
                // The original exception is passed along so the replacement state can still carry
                // it.
                context.CandidateState = transition.TransitionState.Value.ToHangfireState(failed.Exception);
            }
        }
    }

    /// <summary>
    /// Optionally delays a job's processing until a job's respective delay time has lapsed, according to the job's attribute.
    /// </summary>
    /// <param name="context"></param>
    private void DelayJobStart(ElectStateContext context)
    {
        // Only jobs about to be enqueued can be pushed back.
        if (context.CandidateState is not EnqueuedState)
            return;

        var attribute = context.BackgroundJob.Job.Args.FirstOrDefault(arg => arg is IBackgroundJobInfo) as IBackgroundJobInfo;
        if (attribute is null)
            return;

        var startDelay = attribute.GetStartDelay();
        if (startDelay <= TimeSpan.Zero)
            return;

        // Example: a job created at 10:00:00 UTC with a five-minute start delay gets a target of
        // 10:05:00 UTC.
        var scheduledAt = context.BackgroundJob.CreatedAt.ToUniversalTime() + startDelay;
        // A job leaving the scheduled state is only rescheduled when more than one second remains,
        // so one released at 10:04:59.5 is enqueued, not delayed again. From any other state, any
        // positive remaining time reschedules it.
        var remainingDelay = context.CurrentState == ScheduledState.StateName
            ? ScheduledStartTolerance  // don't re-delay jobs already scheduled or delayed.
            : TimeSpan.Zero;

        if (scheduledAt - DateTime.UtcNow > remainingDelay)
        {
            context.CandidateState = new ScheduledState(scheduledAt);
        }
    }
}
