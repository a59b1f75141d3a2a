/*
 * Tests the shared REST client two ways: through the sample host, which reads back a message
 * posted through the collection fixture, and against an in-process ASP.NET Core server that echoes
 * the tenant path segment, the correlation header and the body with whatever status code the path
 * asks for. The second test builds SampleRestClient by hand with the test and live hosts under
 * different path prefixes, so the echoed tenant shows which host a request went to. It checks
 * success codes, 404 as null, each error code as a BadRequestException with its error code, and an
 * undefined tenant.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Options;
using RestSharp;
using Weltetor.Wildcat.Shared.Clients;
using Weltetor.Wildcat.Shared.Clients.Models;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.Services;
using Weltetor.Wildcat.Shared.Tests.StandIns;
using Xunit;

namespace Weltetor.Wildcat.Shared.Tests.Clients;

[Collection(HttpStandInCollection.Name)]
public class RestClientTests(HttpStandInFixture fixture)
{
    [Fact]
    public async Task Sample_service_reads_the_stand_in_through_its_rest_client()
    {
        await fixture.Client.PostAsJsonAsync("/sample/slack", new { title = "Read me back", fields = new Dictionary<string, string>() });

        var messages = await fixture.Client.GetFromJsonAsync<List<JsonElement>>("/sample/rest/slack-messages?tenantType=Live");

        Assert.Contains(messages!, m => m.GetProperty("text").GetString() == "*Read me back*" && m.GetProperty("hook").GetString() == "T0TEST/B0TEST/default");
    }

    [Fact]
    public async Task Statuses_map_to_results_and_error_codes()
    {
        await using var server = WebApplication.CreateSlimBuilder().Build();
        // Port 0 picks a free port; after StartAsync, Urls holds the bound address used below.
        server.Urls.Add("http://127.0.0.1:0");
        server.MapMethods("/{tenant}/status/{code:int}", ["GET", "POST"], async (string tenant, int code, HttpContext context) =>
        {
            var body = await new StreamReader(context.Request.Body).ReadToEndAsync();
            // Every reply carries a Location header, so the 302 case has a redirect target, yet
            // the client still raises it as a failure.
            context.Response.Headers.Location = "/elsewhere";
            return Results.Text(JsonSerializer.Serialize(new Echo(tenant, context.Request.Headers["x-correlation-id"].ToString(), body)), "application/json", null, code);
        });
        await server.StartAsync();
        var url = server.Urls.First();
        var correlation = new XCorrelationIdProvider();
        // A fixed correlation id, so the echoed header can be compared exactly.
        correlation.SetCorrelationId(Guid.Parse("11111111-2222-3333-4444-555555555555"));
        var client = new SampleRestClient(Serilog.Core.Logger.None,
            Options.Create(new SampleRestClientOptions { TestHost = $"{url}/test", LiveHost = $"{url}/live" }), correlation);

        // A POST with the Order's body; the echo shows it serialized as {"orderNumber":7}, the
        // property name in camelCase.
        var live = await client.Execute<Echo>(new Order(TenantTypes.Live, Method.POST, 7), "status/200", default);
        Assert.Equal(("live", "11111111-2222-3333-4444-555555555555", "{\"orderNumber\":7}"), (live.Tenant, live.Correlation, live.Body));
        Assert.Equal("test", (await client.Execute<Echo>(new SampleRestRequest(TenantTypes.Test), "status/201", default)).Tenant);
        // 404 comes back as null, not as an exception.
        Assert.Null(await client.Execute<Echo>(new SampleRestRequest(TenantTypes.Test), "status/404", default));

        // 302 and 503 have no code of their own, and both map to WebRequestFailed.
        foreach (var (status, code) in new[]
                 {
                     (400, RestClientErrorCodes.BadRequest), (401, RestClientErrorCodes.Unauthorized), (422, RestClientErrorCodes.UnprocessableEntity),
                     (500, RestClientErrorCodes.InternalServerError), (302, RestClientErrorCodes.WebRequestFailed), (503, RestClientErrorCodes.WebRequestFailed)
                 })
        {
            var error = await Assert.ThrowsAsync<BadRequestException>(() => client.Execute<Echo>(new SampleRestRequest(TenantTypes.Test), $"status/{status}", default));
            Assert.Equal(code, error.ErrorCode);
            Assert.StartsWith("SampleRestClient web request failed with code: ", error.Message);
        }

        // A tenant value outside the enum throws ArgumentOutOfRangeException, as no host matches
        // it.
        await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => client.Execute<Echo>(new SampleRestRequest((TenantTypes)5), "status/200", default));
    }

    public sealed record Echo(string Tenant, string Correlation, string Body);

    /// <summary>
    /// Adds a body property, so the request shows how the client serializes request fields.
    /// </summary>
    private sealed class Order(TenantTypes type, Method method, int orderNumber) : Request(type, method)
    {
        public int OrderNumber { get; } = orderNumber;
    }
}
