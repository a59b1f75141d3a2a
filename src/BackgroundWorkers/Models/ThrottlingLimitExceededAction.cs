/*
 * RetryJob is implicitly 0 and is therefore the default value.
 */
namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Models;

public enum ThrottlingLimitExceededAction
{
    RetryJob,
    DeleteJob,
}
