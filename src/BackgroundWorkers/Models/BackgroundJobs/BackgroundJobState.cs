/*
 * Values start at 1, so the default value 0 has no name.
 */
namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Models.BackgroundJobs;

public enum BackgroundJobState
{
    Succeeded = 1,
    Failed = 2,
    Deleted = 3
}
