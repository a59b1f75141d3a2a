/*
 * Rate limit failure modes; LocalFallback, value zero, is the default.
 */
namespace Weltetor.Wildcat.Shared.RateLimiting
{
    public enum RateLimitFailureMode
    {
        LocalFallback,
        Allow,
        Reject
    }
}
