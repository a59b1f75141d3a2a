namespace Weltetor.Wildcat.Shared.RateLimiting.Admission;

/// <summary>
/// Who a route admits. The ordering is deliberate and versioned with the code:
/// moving a route to a stricter set is a change to review, not a config tweak.
/// </summary>
public enum AdmissionRuleSet
{
    /// <summary>Login and refresh: the classic stuffing and spray surface.</summary>
    Anonymous,

    /// <summary>Authenticated routes: full creator-app interaction, customer accounts included.</summary>
    Private,

    /// <summary>Marketing, docs and widget serving.</summary>
    Public,

    /// <summary>Prometheus scrape, Swagger client generation and comparable machine callers.</summary>
    Internal,

    /// <summary>Third-party callbacks and integrations.</summary>
    Callback
}
