namespace Weltetor.Wildcat.Shared.RateLimiting.Admission;

/// <summary>Declares an operation a third-party system calls back to, so its caller is treated as the provider rather than as an ordinary unauthenticated caller.</summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
public sealed class ProviderCallbackAttribute : Attribute
{
}
