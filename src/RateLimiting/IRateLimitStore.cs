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

        /// <summary>
        /// Checks every bucket (<paramref name="keys"/> holds their keys, by index) and the block and allow lists
        /// kept under <paramref name="prefix"/> for <paramref name="callerHashes"/> in one step; tokens are taken
        /// only when no enforced bucket is empty, and never from peek buckets.
        /// </summary>
        Task<RateLimitBatchDecision> AcquireManyAsync(string prefix, IReadOnlyList<string> keys, IReadOnlyList<RateLimitBucket> buckets,
            IReadOnlyList<string> callerHashes, CancellationToken cancellationToken);

        /// <summary>Policy name to override JSON, as kept under <paramref name="prefix"/>.</summary>
        Task<IReadOnlyDictionary<string, string>> GetOverridesAsync(string prefix, CancellationToken cancellationToken);
    }
}
