/*
 * Fail is implicitly 0 and is therefore the default value.
 */
namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Models;

public enum RetryAttemptsExceededAction
{
    Fail,
    Delete
}
