/*
 * Turns a resolved caller and request into the ordered list of buckets that the limiter acquires
 * together. Callback requests get a single bucket. Otherwise the caller's rule set chooses which
 * policies apply and which identity partitions them, and extra policies from the endpoint reuse
 * that identity. Shadowing turns an enforced policy into a copy that does not enforce where the
 * key rests on an untrusted client address.
 */
namespace Weltetor.Wildcat.Shared.RateLimiting.Admission;

public static class AdmissionPlanner
{
    public static IReadOnlyList<RateLimitBucket> Plan(AdmissionCaller caller, AdmissionRequest request,
        Func<string, RateLimitPolicy> policy, bool trustedClientIp)
    {
        var buckets = new List<RateLimitBucket>(6);

        // A callback endpoint or callback caller gets only the callback bucket, keyed by address,
        // then integration, then account.
        if (request.Callback || caller.RuleSet == AdmissionRuleSet.Callback)
        {
            Add(buckets, AdmissionPolicies.Callback, caller.Address ?? caller.Integration ?? caller.Account ?? "unknown", policy, false);

            return buckets;
        }

        switch (caller.RuleSet)
        {
            case AdmissionRuleSet.Internal:
                Add(buckets, AdmissionPolicies.Internal, caller.Address ?? "unknown", policy, false);

                break;

            case AdmissionRuleSet.Private:
                // A device derived from an untrusted address shadows only the device-keyed
                // buckets; the account bucket keeps its configured enforcement.
                var deviceIsAddress = caller.DeviceFromAddress && !trustedClientIp;

                // Example: a GET by device D yields repeat "D:exact", loop "D:route", device D,
                // account, then extras keyed by D.
                if (request.ExactRequest is not null)
                {
                    Add(buckets, AdmissionPolicies.PrivateRepeat, $"{caller.Device}:{request.ExactRequest}", policy, deviceIsAddress);
                }

                Add(buckets, AdmissionPolicies.PrivateLoop, $"{caller.Device}:{request.Route}", policy, deviceIsAddress);
                Add(buckets, AdmissionPolicies.PrivateDevice, caller.Device, policy, deviceIsAddress);
                Add(buckets, AdmissionPolicies.PrivateAccount, caller.Account, policy, false);
                AddExtra(buckets, request, caller.Device, policy, deviceIsAddress);

                break;

            case AdmissionRuleSet.Public:
                Add(buckets, AdmissionPolicies.PublicLoop, $"{caller.Integration}:{request.Route}", policy, false);
                Add(buckets, AdmissionPolicies.PublicIntegration, caller.Integration, policy, false);
                AddExtra(buckets, request, caller.Integration, policy, false);

                break;

            default:
                // Anonymous callers without an address get an empty bucket list.
                if (caller.Address is not null)
                {
                    var shadow = !trustedClientIp;

                    Add(buckets, AdmissionPolicies.AnonymousLoop, $"{caller.Address}:{request.Route}", policy, shadow);
                    Add(buckets, AdmissionPolicies.AnonymousAddress, caller.Address, policy, shadow);

                    if (request.Unmatched)
                    {
                        Add(buckets, AdmissionPolicies.AnonymousUnmatched, caller.Address, policy, shadow);
                    }

                    // Built directly, not through Add, so its last flag can be set; the middleware
                    // charges this same policy after a 401.
                    buckets.Add(new RateLimitBucket(AdmissionPolicies.AuthenticationFailed, caller.Address, Shadow(policy(AdmissionPolicies.AuthenticationFailed), shadow), true));
                    AddExtra(buckets, request, caller.Address, policy, shadow);
                }

                break;
        }

        return buckets;
    }

    private static void AddExtra(List<RateLimitBucket> buckets, AdmissionRequest request, string partition, Func<string, RateLimitPolicy> policy, bool shadow)
    {
        if (request.ExtraPolicies is null)
        {
            return;
        }

        foreach (var extraPolicy in request.ExtraPolicies)
        {
            Add(buckets, extraPolicy, partition, policy, shadow);
        }
    }

    private static void Add(List<RateLimitBucket> buckets, string name, string partition, Func<string, RateLimitPolicy> policy, bool shadow) =>
        buckets.Add(new RateLimitBucket(name, partition, Shadow(policy(name), shadow), false));

    private static RateLimitPolicy Shadow(RateLimitPolicy policy, bool shadow) =>
        shadow && policy.Enforce ? policy.With(enforce: false) : policy;
}
