using System.Diagnostics.Metrics;

namespace Weltetor.Wildcat.Shared.Warmup;

/// <summary>
/// Warmup timings as observable gauges, because warmup runs once before the host listens: a
/// counter recorded then (or any instrument that only starts producing measurements when warmup
/// ends) would never show up in a pull-based exporter's first scrape.
///
/// Observable gauges are only read when a listener collects them, so warmup itself records
/// nothing on its own path.
/// </summary>
public static class WarmupMetrics
{
    /// <summary>
    /// Time from the start of warmup to its final status, tagged with that status.
    /// </summary>
    public const string DurationInstrument = "warmup.duration";

    /// <summary>
    /// Time each recorded step ran, tagged with the step name and its outcome. A disabled or
    /// unreached step has a zero sample; the outcome label tells it apart from a real run.
    /// </summary>
    public const string StepDurationInstrument = "warmup.step.duration";

    public static void Publish(WarmupState state, Meter meter)
    {
        if (state is null)
            throw new ArgumentNullException(nameof(state));
        if (meter is null)
            throw new ArgumentNullException(nameof(meter));

        meter.CreateObservableGauge(
            DurationInstrument,
            () => ObserveDuration(state),
            unit: "ms",
            description: "Time from the start of warmup to its final status, by status.");

        meter.CreateObservableGauge(
            StepDurationInstrument,
            () => ObserveSteps(state),
            unit: "ms",
            description: "Time each warmup step ran, by step and outcome.");
    }

    /// <summary>
    /// One sample once warmup has both started and finished, nothing before. A value of 0 from a
    /// real run is still a sample: warmup took under a millisecond, or was skipped.
    /// </summary>
    public static IEnumerable<Measurement<double>> ObserveDuration(WarmupState state)
    {
        // Before MarkFinished there is no FinishedAt, so a scrape during warmup yields no sample
        // instead of a partial duration.
        if (state.StartedAt is not { } started || state.FinishedAt is not { } finished)
            return [];

        return
        [
            new Measurement<double>(
                (finished - started).TotalMilliseconds,
                new KeyValuePair<string, object?>("status", state.Status.ToString()))
        ];
    }

    public static IEnumerable<Measurement<double>> ObserveSteps(WarmupState state)
    {
        var steps = state.Steps;
        // Reads Steps once and sizes the array from that list, so one scrape reports a consistent
        // set of steps.
        var measurements = new Measurement<double>[steps.Count];
        for (var i = 0; i < steps.Count; i++)
        {
            // The step and outcome tags make a separate series per step; one with the same name
            // recorded twice shares a series.
            measurements[i] = new Measurement<double>(
                steps[i].Duration.TotalMilliseconds,
                new KeyValuePair<string, object?>("step", steps[i].Name),
                new KeyValuePair<string, object?>("outcome", steps[i].Outcome.ToString()));
        }
        return measurements;
    }
}
