namespace Weltetor.Wildcat.Shared.RateLimiting;

/// <summary>Determines whether admission is inactive, observed or enforced for a named policy.</summary>
public sealed class RateLimitPolicy
{
    public bool Enforce { get; set; }

    public double? TokensPerSecond { get; set; }

    public int? BurstCapacity { get; set; }

    /// <summary>
    /// Setting only one of the two values makes the policy invalid.
    /// </summary>
    public bool IsConfigured => TokensPerSecond.HasValue && BurstCapacity.HasValue;

    /// <summary>
    /// A copy with the given values replacing this policy's; null leaves a value as it is.
    /// </summary>
    public RateLimitPolicy With(double? tokensPerSecond = null, int? burstCapacity = null, bool? enforce = null) => new()
    {
        Enforce = enforce ?? Enforce,
        TokensPerSecond = tokensPerSecond ?? TokensPerSecond,
        BurstCapacity = burstCapacity ?? BurstCapacity
    };

    public bool IsValid()
    {
        if (!TokensPerSecond.HasValue && !BurstCapacity.HasValue)
        {
            return !Enforce;
        }

        if (!IsConfigured ||
            !double.IsFinite(TokensPerSecond.Value) ||
            TokensPerSecond.Value is < 0.001 or > 1_000_000 ||
            BurstCapacity.Value is < 1 or > 1_000_000)
        {
            return false;
        }

        // Rejects policies whose empty bucket would need more than a week to refill.
        const double MaximumSteadyState = 7 * 24 * 3_600.0;

        return BurstCapacity.Value / TokensPerSecond.Value <= MaximumSteadyState;
    }
}
