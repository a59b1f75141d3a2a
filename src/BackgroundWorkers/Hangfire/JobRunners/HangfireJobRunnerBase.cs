/*
 * Shared base for the job runners: it implements Hangfire's factory, state-changer and performer
 * interfaces, forwarding creation and state changes to Hangfire's stock implementations built from
 * the same filter provider. Subclasses supply Perform and the optional gauge and counters that
 * HangfireJobRunners updates around each run.
 */
using Weltetor.Wildcat.Shared.Metrics.Counters;
using Weltetor.Wildcat.Shared.Metrics.Gauges;
using Weltetor.Wildcat.Shared.Models;
using Hangfire;
using Hangfire.Annotations;
using Hangfire.Client;
using Hangfire.Common;
using Hangfire.Server;
using Hangfire.States;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Hangfire.JobRunners;

public abstract class HangfireJobRunnerBase
    : BackgroundJobRunnerBase,
        IBackgroundJobFactory,
        IBackgroundJobStateChanger,
        IBackgroundJobPerformer
{
    private readonly IBackgroundJobFactory _innerJobFactory;
    private readonly IBackgroundJobStateChanger _innerStateChanger;

    protected HangfireJobRunnerBase(Serilog.ILogger logger, [NotNull] IJobFilterProvider filterProvider, BackgroundJobSettings backgroundJobSettings) : base(logger, backgroundJobSettings)
    {
        _innerJobFactory = new BackgroundJobFactory(filterProvider);
        _innerStateChanger = new BackgroundJobStateChanger(filterProvider);
    }

    public IStateMachine StateMachine => _innerJobFactory.StateMachine;

    public abstract object Perform(PerformContext context);
    public abstract IGauge? GetJobGauge();
    public abstract ICounter? GetJobSuccessCounter();
    public abstract ICounter? GetJobFailureCounter();

    public BackgroundJob Create(CreateContext context) => _innerJobFactory.Create(context);

    /// <summary>
    /// Virtual so a subclass can act after the stock state change, as the API runner does to send
    /// its queued statuses.
    /// </summary>
    public virtual IState ChangeState(StateChangeContext context) => _innerStateChanger.ChangeState(context);
}
