/*
 * Holds the rate-limit settings bound from configuration and checks them. IsValid requires a
 * namespace, between 1 and 100 named policies, each valid on its own terms, and keeps every
 * timeout, retry, multiplier and bucket-count setting within fixed bounds. The namespace and each
 * policy name must be 1 to 80 ASCII letters, digits, underscores or hyphens.
 */
using System.Text.RegularExpressions;

namespace Weltetor.Wildcat.Shared.RateLimiting;

/// <summary>Validates shared namespace, policy, fallback and Redis operational boundaries.</summary>
public sealed class DistributedRateLimitOptions
{
    public string Namespace { get; set; }

    public Dictionary<string, RateLimitPolicy> Policies { get; set; } = new(StringComparer.Ordinal);

    public int RedisTimeoutMilliseconds { get; set; } = 200;

    public int RedisRetrySeconds { get; set; } = 5;

    public RateLimitFailureMode FailureMode { get; set; }

    public int FallbackMultiplier { get; set; } = 10;

    public int MaximumFallbackBuckets { get; set; } = 10_000;

    /// <summary>
    /// Throws ArgumentException for a name not in Policies; the default dictionary compares names
    /// ordinally, so case matters.
    /// </summary>
    public RateLimitPolicy GetPolicy(string name)
    {
        if (!Policies.TryGetValue(name, out var policy))
        {
            throw new ArgumentException("Unknown rate limit policy.", nameof(name));
        }

        return policy;
    }

    public bool IsValid()
    {
        if (!IsName(Namespace) ||
            Policies == null ||
            Policies.Count == 0 ||
            Policies.Count > 100 ||
            RedisTimeoutMilliseconds is < 1 or > 5_000 ||
            RedisRetrySeconds is < 1 or > 300 ||
            FallbackMultiplier is < 1 or > 100 ||
            MaximumFallbackBuckets is < 1 or > 100_000 ||
            !Enum.IsDefined(FailureMode))
        {
            return false;
        }

        foreach (var pair in Policies)
        {
            // A null policy fails through the != true comparison, as does one whose own IsValid
            // returns false.
            if (!IsName(pair.Key) || pair.Value?.IsValid() != true)
            {
                return false;
            }
        }

        return true;
    }

    private static bool IsName(string value) => value != null &&
        Regex.IsMatch(
            value,
            "\\A[a-zA-Z0-9_-]{1,80}\\z",
            RegexOptions.CultureInvariant,
            TimeSpan.FromSeconds(1));
}
