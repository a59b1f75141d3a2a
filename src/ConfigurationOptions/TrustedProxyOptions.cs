namespace Weltetor.Wildcat.Shared.ConfigurationOptions;

public sealed class TrustedProxyOptions
{
    public const string SectionName = "TrustedProxies";

    /// <summary>
    /// The gateway networks whose forwarded headers this service believes. Empty
    /// means forwarded headers are ignored and the immediate peer is the client.
    /// </summary>
    public List<string> KnownNetworks { get; set; } = [];

    /// <summary>
    /// Number of proxy hops trusted when reading X-Forwarded-For.
    /// </summary>
    public int ForwardLimit { get; set; } = 1;
}
