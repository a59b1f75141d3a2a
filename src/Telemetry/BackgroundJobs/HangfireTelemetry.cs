using System.Diagnostics;

namespace Weltetor.Wildcat.Shared.Telemetry.BackgroundJobs;

/// <summary>
/// Constants and helpers that join Hangfire recurring jobs into the platform's distributed traces.
/// </summary>
/// <remarks>
/// The W3C trace context captured when a job is scheduled travels in the
/// <see cref="TraceParentJobParameterName"/> job parameter. <see cref="StartJobActivity"/> opens the
/// execution span as a new root and links it to that context.
/// </remarks>
public static class HangfireTelemetry
{
    /// <summary>
    /// The Hangfire parameter name under which the scheduler stores the W3C <c>traceparent</c> value.
    /// </summary>
    public const string TraceParentJobParameterName = "TraceParent";

    /// <summary>
    /// All span names use a fixed <c>hangfire</c> prefix so downstream dashboards can group them,
    /// with the stable job method name as the remainder.
    /// </summary>
    private const string ActivityNamePrefix = "hangfire ";

    /// <summary>
    /// Opens the execution span for a recurring job.
    /// </summary>
    /// <param name="jobName">The stable job name (the invoked method name), e.g. <c>CheckAssetDueDates</c>.</param>
    /// <param name="jobId">The Hangfire job id of this execution.</param>
    /// <param name="correlationId">The job's correlation id.</param>
    /// <param name="traceParent">
    /// The W3C <c>traceparent</c> captured at scheduling time; when present and valid the execution
    /// span carries a link to it.
    /// </param>
    /// <returns>A scope that closes the span and restores the previous <c>Activity.Current</c>; empty without listeners.</returns>
    public static RootActivityScope StartJobActivity(string jobName, string jobId, Guid correlationId, string traceParent)
    {
        // Without listeners no span could be created, so the ambient Activity.Current is left
        // untouched.
        if (string.IsNullOrEmpty(jobName) || !WildcatTelemetry.Source.HasListeners())
        {
            return default;
        }

        ActivityLink[] links = null;

        if (!string.IsNullOrEmpty(traceParent) && ActivityContext.TryParse(traceParent, null, out ActivityContext linkedContext))
        {
            // A parsed all-zero context is not a real trace, so no link is added for it.
            if (linkedContext != default(ActivityContext))
            {
                links = new[] { new ActivityLink(linkedContext) };
            }
        }

        Activity previousCurrent = Activity.Current;
        // Clearing Current together with the default parent makes the job span a new root instead
        // of a child of whatever scheduled or hosted it.
        Activity.Current = null;

        Activity activity = WildcatTelemetry.Source.StartActivity(
            ActivityNamePrefix + jobName,
            ActivityKind.Internal,
            default(ActivityContext),
            links: links);

        if (activity == null)
        {
            // Restores the ambient activity when the sampler declines, since no scope exists to
            // restore it later.
            Activity.Current = previousCurrent;
            return default;
        }

        activity.SetTag("weltetor.workload", "background_job");
        activity.SetTag("hangfire.job_name", jobName);
        activity.SetTag("hangfire.job_id", jobId);
        activity.SetTag("weltetor.correlation_id", correlationId.ToString());

        // The scope owns both the span and the saved activity; disposing it is the only point that
        // restores Current.
        return new RootActivityScope(activity, previousCurrent);
    }
}
