/*
 * Refreshes the override store once right away, then on each tick of the configured interval until
 * the host stops; the stopping token cancels both the wait and a refresh in progress.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;

namespace Weltetor.Wildcat.Shared.RateLimiting.Admission;

/// <summary>Keeps the override store refreshed on the configured interval.</summary>
public sealed class RateLimitOverrideRefresher : BackgroundService
{
    private readonly RateLimitOverrideStore _store;

    private readonly TimeSpan _interval;

    public RateLimitOverrideRefresher(RateLimitOverrideStore store, IOptions<AdmissionControlOptions> options)
    {
        _store=store;
        _interval=TimeSpan.FromSeconds(options.Value.OverrideRefreshSeconds);
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        using PeriodicTimer timer = new(_interval);

        // A do-while, so the first refresh runs at startup instead of one interval later.
        do
        {
            await _store.RefreshAsync(stoppingToken);
        }
        while (await timer.WaitForNextTickAsync(stoppingToken));
    }
}
