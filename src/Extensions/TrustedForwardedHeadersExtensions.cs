using System.Net;

using Weltetor.Wildcat.Shared.ConfigurationOptions;

using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Weltetor.Wildcat.Shared.Extensions;

/// <summary>
/// Resolves the genuine client address from forwarded headers, but only when the
/// immediate peer is a gateway we trust.
/// </summary>
/// <remarks>
/// Trusting forwarded headers from any socket lets a caller present an arbitrary
/// address and so rotate it at will, which guts IP-based identity while looking like
/// working configuration. Trust is anchored to the proxies we actually operate.
/// </remarks>
public static class TrustedForwardedHeadersExtensions
{
    public static IServiceCollection AddTrustedForwardedHeaders(
        this IServiceCollection services,
        IConfiguration configuration)
    {
        TrustedProxyOptions trusted = configuration.GetSection(TrustedProxyOptions.SectionName).Get<TrustedProxyOptions>()
            ?? new TrustedProxyOptions();

        services.Configure<ForwardedHeadersOptions>(options => Apply(options, trusted));
        return services;
    }

    public static IApplicationBuilder UseTrustedForwardedHeaders(this IApplicationBuilder app)
    {
        return app.UseForwardedHeaders();
    }

    public static void Apply(ForwardedHeadersOptions options, TrustedProxyOptions trusted)
    {
        // With no trusted networks, no headers are processed, so the socket peer stays the client
        // address.
        options.ForwardedHeaders = trusted.KnownNetworks.Count == 0
            ? ForwardedHeaders.None
            : ForwardedHeaders.XForwardedFor | ForwardedHeaders.XForwardedProto;
        // Limits how many forwarded entries are consumed from the right; 1 means only the entry
        // added by the nearest gateway.
        options.ForwardLimit = trusted.ForwardLimit;

        // The default loopback proxy list would silently trust anything on the host.
        options.KnownIPNetworks.Clear();
        // KnownProxies is cleared too, so only the configured networks are trusted.
        options.KnownProxies.Clear();
        foreach (string network in trusted.KnownNetworks)
        {
            // Throws on a malformed entry, which surfaces bad configuration when options are first
            // resolved.
            options.KnownIPNetworks.Add(System.Net.IPNetwork.Parse(network));
        }
    }
}
