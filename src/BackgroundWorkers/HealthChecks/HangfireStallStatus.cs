/*
 * Progressing is implicitly 0, so it is the default; the other states follow as 1 to 4.
 */
namespace Weltetor.Wildcat.Shared.BackgroundWorkers.HealthChecks;

public enum HangfireStallStatus
{
    Progressing,
    Idle,
    Waiting,
    Stalled,
    StorageUnavailable
}
