/*
 * Disabled is implicitly 0, so an unset mode means Disabled.
 */
namespace Weltetor.Wildcat.Shared.Cache.Resilience;

public enum CircuitBreakerMode
{
    Disabled,
    Observe,
    Enforce,
}
