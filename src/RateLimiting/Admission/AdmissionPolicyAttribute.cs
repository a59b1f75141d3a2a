/*
 * Names an extra configured admission policy for an endpoint; it can be repeated.
 */
namespace Weltetor.Wildcat.Shared.RateLimiting.Admission;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
public sealed class AdmissionPolicyAttribute(string policyName) : Attribute
{
    public string PolicyName { get; } = policyName;
}
