using Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;
using Microsoft.Extensions.DependencyInjection;

namespace Weltetor.Wildcat.Shared.Warmup.Steps;

/// <summary>
/// Issues a cheap round trip against the shared Redis connection so the first
/// real request does not pay for connection setup.
/// </summary>
/// <remarks>
/// This primes the connection, not the locking scripts - the lock service
/// registers its scripts lazily, on first use.
/// </remarks>
public sealed class RedisCacheWarmupStep : IWarmupStep
{
    /// <summary>
    /// Step names appear in the recorded results, so renaming one changes what reports show.
    /// </summary>
    public const string StepName = "RedisCache";

    // Probe key, never created - an existence check on an absent key is a
    // cheap round trip that exercises the connection.
    private const string ProbeKey = "warmup:probe";

    public string Name => StepName;

    public async Task RunAsync(IServiceProvider services, CancellationToken cancellationToken)
    {
        if (services is null)
        {
            throw new ArgumentNullException(nameof(services));
        }

        var cache = services.GetService<ICacheDatabase>();
        if (cache is null)
        {
            // No cache wired into this service - nothing to warm, and not a failure.
            return;
        }

        // IsExistAsync takes no token; WaitAsync stops the wait on cancellation, but the Redis
        // call itself still completes in the background.
        await cache
            .IsExistAsync(ProbeKey, false)
            .WaitAsync(cancellationToken)
            .ConfigureAwait(false);
    }
}
