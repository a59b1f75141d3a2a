/*
 * Enqueued and Scheduled are negative, so Awaiting, at 0, is the default value.
 */
namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Models;

public enum BackgroundWorkerStatus
{
    Enqueued = -2,
    Scheduled = -1,
    Awaiting = 0,
    Processing = 1,
    Succeeded = 2,
    Failed = 3,
    NotFound = 4
}
