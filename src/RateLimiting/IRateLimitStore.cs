namespace Weltetor.Wildcat.Shared.RateLimiting
{
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Shared store for rate-limit counters; the key groups the calls that count against one
    /// policy.
    /// </summary>
    public interface IRateLimitStore
    {
        Task<RateLimitDecision> AcquireAsync(string key, RateLimitPolicy policy, CancellationToken cancellationToken);
    }
}
