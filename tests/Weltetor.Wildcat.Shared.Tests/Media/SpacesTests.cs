using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Xml.Linq;
using Weltetor.Wildcat.Shared.Tests.StandIns;
using Xunit;

namespace Weltetor.Wildcat.Shared.Tests.Media;

[Collection(HttpStandInCollection.Name)]
public class SpacesTests(HttpStandInFixture fixture)
{
    [Fact]
    public async Task Sample_service_uploads_deletes_and_sets_a_lifecycle()
    {
        var text = new StringContent("receipt one", null, "text/plain");
        Assert.Equal(HttpStatusCode.NoContent, (await fixture.Client.PostAsync("/sample/media/receipts/one.txt", text)).StatusCode);
        var file = new ByteArrayContent(new byte[70_000]);
        file.Headers.ContentType = new("image/png");
        Assert.Equal(HttpStatusCode.NoContent, (await fixture.Client.PostAsync("/sample/media/logos/two.png?fromFile=true", file)).StatusCode);

        Assert.Equal("receipt one", await fixture.StandIn.GetStringAsync("/sample-media/receipts/one.txt"));
        var logo = (await fixture.ReceivedAsync<List<JsonElement>>("s3")).Single(o => o.GetProperty("key").GetString() == "logos/two.png");
        Assert.Equal(("image/png", 70_000, "public-read", "max-age=3600"), (logo.GetProperty("contentType").GetString(), logo.GetProperty("length").GetInt32(),
            logo.GetProperty("acl").GetString(), logo.GetProperty("cacheControl").GetString()));

        var deleted = await fixture.Client.PostAsJsonAsync("/sample/media-delete", new[] { "receipts/one.txt", "receipts/missing.txt" });
        Assert.Equal(HttpStatusCode.NoContent, deleted.StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await fixture.StandIn.GetAsync("/sample-media/receipts/one.txt")).StatusCode);

        var lifecycle = await fixture.Client.PutAsJsonAsync("/sample/media-lifecycle", new { name = "expire", enabled = true, expireInDays = 30, prefix = "receipts/" });
        Assert.Equal(HttpStatusCode.NoContent, lifecycle.StatusCode);
        var rule = XDocument.Parse(await fixture.StandIn.GetStringAsync("/sample-media?lifecycle")).Root!.Elements().Single();
        string Value(string name) => rule.Descendants().Single(e => e.Name.LocalName == name).Value;
        Assert.Equal(("expire", "Enabled", "30", "receipts/"), (Value("ID"), Value("Status"), Value("Days"), Value("Prefix")));
        Assert.DoesNotContain(rule.Elements(), e => e.Name.LocalName == "AbortIncompleteMultipartUpload");
    }
}
