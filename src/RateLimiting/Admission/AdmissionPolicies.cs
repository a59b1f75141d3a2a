/*
 * Names the built-in admission policies and seeds their default token rates and burst sizes.
 */
namespace Weltetor.Wildcat.Shared.RateLimiting.Admission;

public static class AdmissionPolicies
{
    public const string PrivateRepeat = "private-repeat";
    public const string PrivateLoop = "private-loop";
    public const string PrivateDevice = "private-device";
    public const string PrivateAccount = "private-account";
    public const string PublicLoop = "public-loop";
    public const string PublicIntegration = "public-integration";
    public const string AnonymousLoop = "anon-loop";
    public const string AnonymousAddress = "anon-ip";
    public const string AnonymousUnmatched = "anon-unmatched";
    public const string AuthenticationFailed = "auth-failed";
    public const string GiftCardLookup = "giftcard-lookup";
    public const string Callback = "callback";
    public const string Internal = "internal";
    public const string Blocked = "blocked";

    /// <summary>
    /// TryAdd leaves any policy already present untouched. For example, private-repeat gets a rate
    /// of 10 tokens per second with a burst of 160.
    /// </summary>
    public static void AddDefaults(IDictionary<string, RateLimitPolicy> policies)
    {
        Add(policies, PrivateRepeat, 10, 160);
        Add(policies, PrivateLoop, 50, 400);
        Add(policies, PrivateDevice, 60, 1_000);
        Add(policies, PrivateAccount, 300, 2_000);
        Add(policies, PublicLoop, 150, 2_500);
        Add(policies, PublicIntegration, 200, 3_000);
        Add(policies, AnonymousLoop, 20, 120);
        Add(policies, AnonymousAddress, 60, 600);
        Add(policies, AnonymousUnmatched, 5, 30);
        // 10.0 / 60 is about 0.167 tokens per second, or ten per minute, for auth-failed and
        // giftcard-lookup.
        Add(policies, AuthenticationFailed, 10.0 / 60, 50);
        Add(policies, GiftCardLookup, 10.0 / 60, 10);
        // Callback and internal get a default-constructed policy, without the rate, burst or
        // Enforce values set above.
        policies.TryAdd(Callback, new RateLimitPolicy());
        policies.TryAdd(Internal, new RateLimitPolicy());
    }

    private static void Add(IDictionary<string, RateLimitPolicy> policies, string name, double tokensPerSecond, int burstCapacity)
    {
        policies.TryAdd(name, new RateLimitPolicy { TokensPerSecond = tokensPerSecond, BurstCapacity = burstCapacity, Enforce = true });
    }
}
