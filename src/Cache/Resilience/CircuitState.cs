/*
 * Closed is 0 and is therefore the default state.
 */
namespace Weltetor.Wildcat.Shared.Cache.Resilience;

public enum CircuitState
{
    Closed = 0,
    Open = 1,
    HalfOpen = 2
}
