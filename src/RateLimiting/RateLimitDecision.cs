/*
 * Outcome of one admission: allowed, seconds to wait, answering backend.
 */
namespace Weltetor.Wildcat.Shared.RateLimiting;

public sealed record RateLimitDecision(bool Allowed, int RetryAfterSeconds, string Backend);
