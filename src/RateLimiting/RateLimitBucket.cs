namespace Weltetor.Wildcat.Shared.RateLimiting;

/// <summary>
/// Identifies a single counter to apply. <paramref name="PolicyName"/> names the policy,
/// <paramref name="Key"/> the counter within it, and <paramref name="Policy"/> holds its settings.
/// </summary>
public sealed record RateLimitBucket(string PolicyName, string Key, RateLimitPolicy Policy, bool Peek = false);
