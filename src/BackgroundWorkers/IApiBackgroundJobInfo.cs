namespace Weltetor.Wildcat.Shared.BackgroundWorkers;

/// <summary>
/// Marks a job argument as an API job's info, so the job runs on the API job runner, which reports the job's status
/// to the requesting client.
/// </summary>
public interface IApiBackgroundJobInfo
{
}
