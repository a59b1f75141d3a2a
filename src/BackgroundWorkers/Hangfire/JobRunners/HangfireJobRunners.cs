/*
 * Single object that serves Hangfire as job factory, state changer and performer, sending each run
 * to either the API runner or the plain runner. Creation and state changes go to its own stock
 * Hangfire factory and changer. Every state change then flushes any final status the API runner
 * queued for that job. Perform wraps the chosen runner's call with that runner's gauge and
 * counters, labelled by job name.
 */
using Weltetor.Wildcat.Shared.BackgroundWorkers.Hangfire.Extensions;
using Weltetor.Wildcat.Shared.Services;
using Hangfire;
using Hangfire.Annotations;
using Hangfire.Client;
using Hangfire.Common;
using Hangfire.Server;
using Hangfire.States;
using Serilog;
using System;
using System.Linq;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Hangfire.JobRunners;

public class HangfireJobRunners<TBaseResponse, TBadRequestResponse, TRequestErrorResponse, TLockedResponse, TNotFoundResponse, TGenericNotFoundResponse>
        : IBackgroundJobFactory,
            IBackgroundJobStateChanger,
            IBackgroundJobPerformer
    where TBaseResponse : class
    where TBadRequestResponse : TBaseResponse
    where TRequestErrorResponse : TBaseResponse
    where TLockedResponse : TBaseResponse
    where TNotFoundResponse : TBaseResponse
    where TGenericNotFoundResponse : TBaseResponse
{
    private readonly ILogger _logger;
    private readonly HangfireBackgroundJobRunner _backgroundJobRunner;
    private readonly HangfireApiBackgroundJobRunner<TBaseResponse, TBadRequestResponse, TRequestErrorResponse, TLockedResponse, TNotFoundResponse, TGenericNotFoundResponse> _apiBackgroundJobRunner;
    private readonly BackgroundJobFactory _innerJobFactory;
    private readonly BackgroundJobStateChanger _innerStateChanger;

    public HangfireJobRunners(
        ILogger logger,
        [NotNull] IJobFilterProvider filterProvider,
        HangfireBackgroundJobRunner backgroundJobRunner,
        HangfireApiBackgroundJobRunner<TBaseResponse, TBadRequestResponse, TRequestErrorResponse, TLockedResponse, TNotFoundResponse, TGenericNotFoundResponse> apiBackgroundJobRunner)
    {
        _logger = logger;
        _innerJobFactory = new BackgroundJobFactory(filterProvider);
        _innerStateChanger = new BackgroundJobStateChanger(filterProvider);
        _backgroundJobRunner = backgroundJobRunner;
        _apiBackgroundJobRunner = apiBackgroundJobRunner;
    }

    public IStateMachine StateMachine => _innerJobFactory.StateMachine;

    public BackgroundJob Create(CreateContext context) => _innerJobFactory.Create(context);

    /// <summary>
    /// Any state change triggers the flush; because the flush removes the queued entry, only the
    /// first change after a queue actually sends a status.
    /// </summary>
    public IState ChangeState(StateChangeContext context)
    {
        var state = _innerStateChanger.ChangeState(context);

        _apiBackgroundJobRunner.SendCommittedWorkerStatus(context.BackgroundJobId);

        return state;
    }

    public object Perform(PerformContext context)
    {
        using var _ = Serilog.Context.LogContext.PushProperty("BackgroundJobId", context.BackgroundJob.Id);

        // A job counts as an API job when any argument implements IApiBackgroundJobInfo. The cast
        // gives the conditional expression a common type.
        var jobRunner = IsApiJob(context) ? _apiBackgroundJobRunner : (HangfireJobRunnerBase)_backgroundJobRunner;
        var jobGauge = jobRunner.GetJobGauge();
        var successCounter = jobRunner.GetJobSuccessCounter();
        var failureCounter = jobRunner.GetJobFailureCounter();
        // Same naming rule as the plain runner: a stored type name first, the CLR type name when
        // it is empty.
        var jobName = string.IsNullOrEmpty(context.GetTypeName()) ? context.BackgroundJob.Job.Type.Name : context.GetTypeName();

        try
        {
            // The gauge tracks jobs in flight: it is raised before the run and lowered in finally,
            // whatever the outcome.
            jobGauge?.Increase(labels: jobName);

            var result = jobRunner.Perform(context);

            // An API job that hit a custom exception returns an error response instead of
            // throwing, so it is counted here as a success.
            successCounter?.Increase(label: jobName);

            return result;
        }
        catch (Exception)
        {
            failureCounter?.Increase(label: jobName);

            throw;
        }
        finally
        {
            jobGauge?.Decrease(labels: jobName);
        }
    }

    private bool IsApiJob(PerformContext context) => context.BackgroundJob.Job.Args.Any(a => a is IApiBackgroundJobInfo);
}
