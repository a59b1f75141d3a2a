namespace Weltetor.Wildcat.Shared.Enums;

/// <summary>
/// Overall outcome of a pre-route warmup run (one per service startup). The
/// status determines how Kubernetes routes traffic to the pod via the
/// <c>/startupz</c> probe — the pod only enters endpoints when
/// <see cref="Completed"/> or <see cref="Disabled"/>.
/// </summary>
public enum WarmupStatus
{
    /// <summary>Runner hasn't finished evaluating yet. Probe returns 503 so pod stays out of endpoints.</summary>
    NotStarted = 0,

    /// <summary>Runner is currently executing. Probe returns 503 until every step has either completed or been skipped. Also the intended re-run state (once the HTTP control endpoint exists).</summary>
    Running = 1,

    /// <summary>Every applicable step finished successfully; <see cref="Warmup.Skips"/> may still list optional steps that were skipped. Probe returns 200 and traffic flows.</summary>
    Completed = 2,

    /// <summary>Run was cut off by the global timer before every applicable step finished. Probe returns 204 (deliberate-bypass) and traffic flows anyway so dev / best-effort flows stay reachable; the first request through each unwarmed path still eats its cold-start cost.</summary>
    TimedOut = 3,

    /// <summary>Runner threw an unhandled exception (programming bug, critical dependency unreachable, etc.). Probe returns 503 and K8s holds the pod out so the platform team sees the server is misconfigured.</summary>
    Faulted = 4,

    /// <summary><c>Warmup:Enabled=false</c> in config. No work was done. Probe returns 204 (deliberate-bypass) and traffic flows normally.</summary>
    Disabled = 5,

    /// <summary>The pod received a graceful-shutdown signal (SIGTERM) before the run could finish. Probe returns 503 and traffic stops flowing to this pod; the kubelet follows up with SIGKILL after the grace window. Distinct from <see cref="Faulted"/> — that's a crash, this is an orderly exit. Set by the global SIGTERM watchdog in <c>WarmupHostedService</c> regardless of which step was running.</summary>
    Cancelled = 6
}
