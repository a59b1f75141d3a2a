namespace Weltetor.Wildcat.Shared.RateLimiting;

/// <summary>
/// Combined outcome of checking a set of rate-limit buckets.
/// </summary>
public sealed record RateLimitBatchDecision(
    bool Allowed,
    int RetryAfterSeconds,
    string Backend,
    IReadOnlyList<bool> Empty,
    bool Blocked = false,
    bool AllowListed = false);
