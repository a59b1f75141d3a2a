/*
 * Holds admission settings bound from configuration; IsValid is checked at host start.
 */
using System.Net;

namespace Weltetor.Wildcat.Shared.RateLimiting.Admission;

public sealed class AdmissionControlOptions
{
    public bool Enabled { get; set; } = true;
    public bool TrustedClientIp { get; set; }
    public Version? PosVersion { get; set; }

    public List<string> ExcludedPathPrefixes { get; set; } =
        ["/hc", "/healthz", "/metrics", "/swagger", "/hangfire", "/hubs", "/signalr"];

    public List<string> InternalNetworks { get; set; } = [];
    public int OverrideRefreshSeconds { get; set; } = 30;
    public int MaximumLoggedPartitions { get; set; } = 10_000;
    public int LogIntervalSeconds { get; set; } = 60;

    public bool IsValid() => ExcludedPathPrefixes is not null && InternalNetworks is not null
        && OverrideRefreshSeconds is >= 1 and <= 3_600 && MaximumLoggedPartitions is >= 1 and <= 100_000
        && LogIntervalSeconds is >= 1 and <= 3_600
        && InternalNetworks.All(network => IPNetwork.TryParse(network, out _));
}
