namespace Weltetor.Wildcat.Shared.RateLimiting.Admission;

/// <summary>Excludes an operation from admission control for the rare caller that must never be throttled.</summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
public sealed class NoAdmissionControlAttribute : Attribute
{
}
