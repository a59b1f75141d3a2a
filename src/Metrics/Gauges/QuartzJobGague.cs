/*
 * Counts Quartz jobs in progress with one gauge. Start adds one and Finish subtracts one for the
 * given job name, so each Start needs a matching Finish.
 */
using Weltetor.Wildcat.Shared.Metrics.Quartz;

namespace Weltetor.Wildcat.Shared.Metrics.Gauges;

public class QuartzJobGague : IQuartzJobGauge
{
    private BaseGauge _gauge;
    
    public QuartzJobGague()
    {
        // The single label is named after the Job member of IQuartzJobMetric, in snake case.
        _gauge = new BaseGauge("current_quartz_jobs", "Number of quartz jobs currently in progress.",
            labels: [nameof(IQuartzJobMetric.Job).ToSnakeCase()]);
    }

    public void Start(string job)
    {
        _gauge.Increase(1, job);
    }

    public void Finish(string job)
    {
        _gauge.Decrease(1, job);
    }
}
