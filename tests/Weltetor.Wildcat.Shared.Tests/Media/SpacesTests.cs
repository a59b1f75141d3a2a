/*
 * Drives the sample service's media endpoints through the fixture's HTTP client and checks the
 * outcome on the object store the fixture exposes as StandIn. ReceivedAsync("s3") returns that
 * store's records of received objects. The first test covers a small text upload, a file upload
 * with its content type, ACL and cache header, a batch delete that names a missing key, and a
 * lifecycle rule read back as XML. The second sends a 17 MB body once from a stream and once from
 * a file and compares the stored bytes.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Xml.Linq;
using Weltetor.Wildcat.Shared.Tests.StandIns;
using Xunit;

namespace Weltetor.Wildcat.Shared.Tests.Media;

/// <summary>
/// Tests in this collection share one fixture and so one store; each test picks its own objects by
/// key.
/// </summary>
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
        // The store's record list holds every object received so far, so Single by key isolates
        // this upload.
        var logo = (await fixture.ReceivedAsync<List<JsonElement>>("s3")).Single(o => o.GetProperty("key").GetString() == "logos/two.png");
        Assert.Equal(("image/png", 70_000, "public-read", "max-age=3600"), (logo.GetProperty("contentType").GetString(), logo.GetProperty("length").GetInt32(),
            logo.GetProperty("acl").GetString(), logo.GetProperty("cacheControl").GetString()));

        // The batch also names a key that was never uploaded; the endpoint still answers 204, so a
        // missing key does not fail the delete.
        var deleted = await fixture.Client.PostAsJsonAsync("/sample/media-delete", new[] { "receipts/one.txt", "receipts/missing.txt" });
        Assert.Equal(HttpStatusCode.NoContent, deleted.StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await fixture.StandIn.GetAsync("/sample-media/receipts/one.txt")).StatusCode);

        var lifecycle = await fixture.Client.PutAsJsonAsync("/sample/media-lifecycle", new { name = "expire", enabled = true, expireInDays = 30, prefix = "receipts/" });
        Assert.Equal(HttpStatusCode.NoContent, lifecycle.StatusCode);
        var rule = XDocument.Parse(await fixture.StandIn.GetStringAsync("/sample-media?lifecycle")).Root!.Elements().Single();
        // Elements are matched by local name, so the XML namespace of the lifecycle document does
        // not matter.
        string Value(string name) => rule.Descendants().Single(e => e.Name.LocalName == name).Value;
        Assert.Equal(("expire", "Enabled", "30", "receipts/"), (Value("ID"), Value("Status"), Value("Days"), Value("Prefix")));
        // The rule sets only expiry and a prefix, so no abort-incomplete-upload element may appear
        // in it.
        Assert.DoesNotContain(rule.Elements(), e => e.Name.LocalName == "AbortIncompleteMultipartUpload");
    }

    [Fact]
    public async Task Sample_service_uploads_a_17_MB_body_in_parts_from_a_stream_and_a_file()
    {
        var bytes = new byte[17_000_000];
        // A fixed seed gives the same bytes on every run. Random content also catches parts joined
        // in the wrong order, which an all-zero body would hide.
        new Random(20).NextBytes(bytes);
        foreach (var (key, query) in new[] { ("big/stream.bin", ""), ("big/file.bin", "?fromFile=true") })
        {
            var body = new ByteArrayContent(bytes);
            body.Headers.ContentType = new("application/octet-stream");
            Assert.Equal(HttpStatusCode.NoContent, (await fixture.Client.PostAsync($"/sample/media/{key}{query}", body)).StatusCode);
            // Byte-for-byte equality shows the parts were put back together in order.
            Assert.Equal(bytes, await fixture.StandIn.GetByteArrayAsync($"/sample-media/{key}"));
            var stored = (await fixture.ReceivedAsync<List<JsonElement>>("s3")).Single(o => o.GetProperty("key").GetString() == key);
            Assert.Equal(("application/octet-stream", 17_000_000, "public-read"), (stored.GetProperty("contentType").GetString(), stored.GetProperty("length").GetInt32(), stored.GetProperty("acl").GetString()));
        }
    }
}
