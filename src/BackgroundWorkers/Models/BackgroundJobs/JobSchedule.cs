using System;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Models.BackgroundJobs;

/// <summary>
/// Pairs a job type with a cron expression and the time zone the expression is read in, which
/// defaults to Europe/Stockholm.
/// </summary>
public class JobSchedule(Type jobType, string cronExpression, string timeZoneId = "Europe/Stockholm")
{
    public Type JobType { get; } = jobType;
    public string CronExpression { get; } = cronExpression;
    public string TimeZoneId { get; } = timeZoneId;
}
