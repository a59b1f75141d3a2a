/*
 * Tests run against a SampleServiceFactory shared by the class. The first test calls three
 * versions of an orders endpoint and the deprecated-endpoints page. The second sends requests
 * through the test server with a chosen peer address to see when forwarded headers are applied. It
 * then calls TrustedForwardedHeadersExtensions.Apply directly on default TrustedProxyOptions.
 */
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.AspNetCore.Mvc.Testing;
using Weltetor.Wildcat.Shared.ConfigurationOptions;
using Weltetor.Wildcat.Shared.Extensions;
using Xunit;

namespace Weltetor.Wildcat.Shared.Tests.Foundation;

/// <summary>
/// The deprecated-endpoints filter and page, and the trusted forwarded headers, through the sample service's pipeline.
/// </summary>
public class HttpFoundationTests : IClassFixture<SampleServiceFactory>
{
    private readonly SampleServiceFactory _factory;

    public HttpFoundationTests(SampleServiceFactory factory) => _factory = factory;

    [Fact]
    public async Task Deprecated_endpoints_send_headers_refuse_after_sunset_and_are_listed()
    {
        var client = _factory.CreateClient();

        // v1 is deprecated with a sunset still in the future, so it is served normally but carries
        // the Deprecation headers.
        var deprecated = await client.GetAsync("/orders/v1");
        Assert.Equal(HttpStatusCode.OK, deprecated.StatusCode);
        Assert.Equal("Use GET /orders/v2", deprecated.Headers.GetValues("Deprecation").Single());
        Assert.StartsWith("2099-01-01", deprecated.Headers.GetValues("Deprecation-Sunset").Single());

        // v0 is past its sunset, so it is refused with 405 and an UnsupportedApiVersion body
        // instead of being served.
        var sunset = await client.GetAsync("/orders/v0");
        Assert.Equal(HttpStatusCode.MethodNotAllowed, sunset.StatusCode);
        Assert.Contains("UnsupportedApiVersion", await sunset.Content.ReadAsStringAsync());

        var current = await client.GetAsync("/orders/v2");
        Assert.False(current.Headers.Contains("Deprecation"));

        // The page lists only deprecated routes, whether they are still served or already refused.
        // The current v2 route is absent.
        var page = await client.GetStringAsync("/deprecated");
        Assert.Contains("/orders/v1", page);
        Assert.Contains("/orders/v0", page);
        Assert.DoesNotContain("orders/v2", page);
    }

    [Fact]
    public async Task Forwarded_for_is_honoured_only_from_a_trusted_proxy()
    {
        async Task<string> WhoAmI(IPAddress peer)
        {
            // TestServer.SendAsync lets the test set Connection.RemoteIpAddress, which a plain
            // HttpClient request cannot do.
            var context = await _factory.Server.SendAsync(c =>
            {
                c.Request.Method = "GET";
                c.Request.Path = "/whoami";
                c.Connection.RemoteIpAddress = peer;
                c.Request.Headers["X-Forwarded-For"] = "198.51.100.7";
                c.Request.Headers["X-Forwarded-Proto"] = "https";
            });
            return await new StreamReader(context.Response.Body).ReadToEndAsync();
        }

        // A loopback peer is trusted, so the forwarded address and the https scheme replace the
        // connection's own values. Any other peer is ignored and keeps its own address and http.
        Assert.Contains("\"remoteIp\":\"198.51.100.7\",\"scheme\":\"https\"", await WhoAmI(IPAddress.Loopback));
        Assert.Contains("\"remoteIp\":\"203.0.113.9\",\"scheme\":\"http\"", await WhoAmI(IPAddress.Parse("203.0.113.9")));

        var untrusting = new ForwardedHeadersOptions();
        TrustedForwardedHeadersExtensions.Apply(untrusting, new TrustedProxyOptions());
        Assert.Equal(ForwardedHeaders.None, untrusting.ForwardedHeaders);
        // ASP.NET Core's default KnownProxies holds the IPv6 loopback address, so an empty list
        // shows that Apply cleared it. Nothing is trusted when no proxies are configured.
        Assert.Empty(untrusting.KnownProxies);
    }
}
