using System.Net.Http.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Weltetor.Wildcat.Stubs.HttpStandIn;
using Xunit;

namespace Weltetor.Wildcat.Shared.Tests.StandIns;

/// <summary>
/// Starts the HTTP stand-in (SendGrid, Slack, S3) on a free port and the sample service pointed at it.
/// </summary>
public sealed class HttpStandInFixture : IAsyncLifetime
{
    private WebApplication _standIn = null!;

    public string Url { get; private set; } = null!;
    public HttpClient StandIn { get; private set; } = null!;
    public WebApplicationFactory<Program> Sample { get; private set; } = null!;
    public HttpClient Client { get; private set; } = null!;

    public async Task InitializeAsync()
    {
        // Port 0 lets the OS choose a free port; the bound address is read back only after start.
        _standIn = HttpStandInServer.Build("http://127.0.0.1:0");
        await _standIn.StartAsync();
        Url = _standIn.Urls.First();
        StandIn = new HttpClient { BaseAddress = new Uri(Url) };
        Sample = new SampleServiceFactory(b => b
            .UseSetting("EmailProvider:SendGrid:Host", Url)
            .UseSetting("Slack:WebhookUrl", $"{Url}/services/T0TEST/B0TEST/default")
            .UseSetting("Slack:Webhooks:Alerts", $"{Url}/services/T0TEST/B0TEST/alerts")
            .UseSetting("Spaces:ServiceUrl", Url)
            .UseSetting("SampleRestClient:TestHost", Url)
            .UseSetting("SampleRestClient:LiveHost", Url));
        // Creating the client starts the sample host.
        Client = Sample.CreateClient();
    }

    public Task<T> ReceivedAsync<T>(string kind) => StandIn.GetFromJsonAsync<T>($"/received/{kind}")!;

    public async Task DisposeAsync()
    {
        await Sample.DisposeAsync();
        await _standIn.DisposeAsync();
    }
}

[CollectionDefinition(Name)]
public sealed class HttpStandInCollection : ICollectionFixture<HttpStandInFixture>
{
    public const string Name = "HTTP stand-in";
}
