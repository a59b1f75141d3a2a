/*
 * Two mail requests are sent to the sample endpoint. One is valid with two recipients; the other
 * has an empty sender. Each response body holds the status the mail sender returned. The test then
 * reads what the shared HTTP fixture recorded under "mail" to check the API key, the per-recipient
 * personalizations and the template data.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Weltetor.Wildcat.Shared.Tests.StandIns;
using Xunit;

namespace Weltetor.Wildcat.Shared.Tests.Email;

/// <summary>
/// Classes in this collection share one HttpStandInFixture, and xUnit does not run them in
/// parallel.
/// </summary>
[Collection(HttpStandInCollection.Name)]
public class SendGridTests(HttpStandInFixture fixture)
{
    [Fact]
    public async Task Sample_service_sends_a_template_mail_and_hands_back_a_refusal()
    {
        var sent = await fixture.Client.PostAsJsonAsync("/sample/email", new
        {
            from = "shop@example.com", to = new[] { "ann@example.com", "bo@example.com" }, templateId = "d-receipt", payload = new { total = "110,00" }
        });
        var refused = await fixture.Client.PostAsJsonAsync("/sample/email", new
        {
            from = "", to = new[] { "ann@example.com" }, templateId = "d-receipt", payload = new { total = "1" }
        });

        // The status is read from the JSON body, not from the HTTP response status.
        Assert.Equal(HttpStatusCode.Accepted, await sent.Content.ReadFromJsonAsync<HttpStatusCode>());
        Assert.Equal(HttpStatusCode.BadRequest, await refused.Content.ReadFromJsonAsync<HttpStatusCode>());
        // Both requests use the "d-receipt" template, so Single shows the refused mail was never
        // recorded.
        var mail = (await fixture.ReceivedAsync<List<JsonElement>>("mail")).Single(m => m.GetProperty("mail").GetProperty("template_id").GetString() == "d-receipt");
        Assert.Equal("SG.sample-key", mail.GetProperty("apiKey").GetString());
        var personalizations = mail.GetProperty("mail").GetProperty("personalizations").EnumerateArray().ToList();
        // Each recipient gets its own personalization, in the order given.
        Assert.Equal(["ann@example.com", "bo@example.com"], personalizations.Select(p => p.GetProperty("to")[0].GetProperty("email").GetString()));
        // The same payload is copied into every personalization as dynamic template data.
        Assert.All(personalizations, p => Assert.Equal("110,00", p.GetProperty("dynamic_template_data").GetProperty("total").GetString()));
    }
}
