// Stands in for the outside HTTP services the library calls: SendGrid's mail API (POST /v3/mail/send), a Slack
// incoming webhook (POST /services/...) and S3 / Spaces in path style (object PUT and GET, multipart uploads, multi-delete, bucket
// lifecycle). It keeps what it receives in memory; GET /received/mail, /received/slack and /received/s3 read it back.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace Weltetor.Wildcat.Stubs.HttpStandIn;

public static class HttpStandInServer
{
    public const string DefaultUrl = "http://127.0.0.1:5703";
    private static readonly XNamespace S3 = "http://s3.amazonaws.com/doc/2006-03-01/";

    public static void Main(string[] args) => Build(args.FirstOrDefault() ?? DefaultUrl).Run();

    /// <summary>Builds the stand-in listening on the url (port 0 picks a free port once started).</summary>
    public static WebApplication Build(string url)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseUrls(url);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var app = builder.Build();
        var store = new Store();

        app.MapPost("/v3/mail/send", async (HttpRequest request) =>
        {
            var authorization = request.Headers.Authorization.ToString();
            // Any non-empty bearer token is accepted; the SendGrid API itself also answers 401 for
            // keys it does not know, not only for missing ones.
            if (!authorization.StartsWith("Bearer ", StringComparison.Ordinal) || authorization.Length <= 7)
            {
                return Results.Json(Errors(("authorization required", null)), statusCode: 401);
            }

            JsonNode? mail;
            try
            {
                mail = JsonNode.Parse(await ReadTextAsync(request));
            }
            catch (JsonException)
            {
                return Results.Json(Errors(("Bad Request", null)), statusCode: 400);
            }

            var errors = new List<(string, string?)>();
            if (string.IsNullOrEmpty((string?)mail?["from"]?["email"]))
            {
                errors.Add(("The from email does not contain a valid address.", "from.email"));
            }

            if (mail?["personalizations"] is not JsonArray personalizations || personalizations.Count == 0 ||
                personalizations.Any(p => p?["to"] is not JsonArray { Count: > 0 } to || to.Any(t => string.IsNullOrEmpty((string?)t?["email"]))))
            {
                errors.Add(("Each personalization needs at least one to address.", "personalizations.to"));
            }

            if (mail?["template_id"] is null && mail?["content"] is not JsonArray { Count: > 0 })
            {
                errors.Add(("Unless a valid template_id is provided, the content parameter is required.", "content"));
            }

            if (errors.Count > 0)
            {
                return Results.Json(Errors(errors.ToArray()), statusCode: 400);
            }

            store.Mails.Enqueue(new ReceivedMail(authorization.Substring(7), mail!));
            return Results.StatusCode(202);
        });

        // Any hook path is accepted, while Slack rejects webhook URLs it did not issue.
        app.MapPost("/services/{**hook}", async (string hook, HttpRequest request) =>
        {
            string? text;
            try
            {
                text = (string?)JsonNode.Parse(await ReadTextAsync(request))?["text"];
            }
            catch (Exception e) when (e is JsonException or InvalidOperationException)
            {
                return Results.Text("invalid_payload", statusCode: 400);
            }

            if (string.IsNullOrWhiteSpace(text))
            {
                return Results.Text("no_text", statusCode: 400);
            }

            store.SlackMessages.Enqueue(new ReceivedSlackMessage(hook, text));
            return Results.Text("ok");
        });

        app.MapGet("/received/mail", () => store.Mails.ToArray());
        app.MapGet("/received/slack", () => store.SlackMessages.ToArray());
        app.MapGet("/received/s3", () => store.Objects.Values.Select(o => new
        {
            o.Bucket, o.Key, o.ContentType, o.CacheControl, o.Acl, Length = o.Content.Length
        }).OrderBy(o => o.Bucket).ThenBy(o => o.Key).ToArray());

        // Request signatures are never checked and every bucket is taken as existing, where S3
        // verifies the signature and answers NoSuchBucket for a missing bucket.
        app.MapPut("/{bucket}/{**key}", async (string bucket, string key, HttpRequest request) =>
        {
            var content = await ReadS3BodyAsync(request);
            var stored = new StoredObject(bucket, key, content, request.ContentType ?? "binary/octet-stream",
                request.Headers.CacheControl.ToString(), request.Headers["x-amz-acl"].ToString());
            if (!request.Query.ContainsKey("uploadId"))
            {
                store.Objects[(bucket, key)] = stored;
            }
            else if (store.Uploads.TryGetValue(request.Query["uploadId"].ToString(), out var upload) && int.TryParse(request.Query["partNumber"], out var partNumber))
            {
                upload.Parts[partNumber] = stored;
            }
            else
            {
                return S3Error(404, "NoSuchUpload", "The specified upload does not exist.");
            }

            return Results.Ok().WithETag(stored.ETag);
        });

        // Multipart upload: initiate (?uploads) keeps the object's headers; complete (?uploadId=) joins the listed
        // parts in part-number order into one object, kept as a single PUT keeps it.
        app.MapPost("/{bucket}/{**key}", async (string bucket, string key, HttpRequest request) =>
        {
            if (request.Query.ContainsKey("uploads"))
            {
                var id = Guid.NewGuid().ToString("N");
                store.Uploads[id] = (new StoredObject(bucket, key, [], request.ContentType ?? "binary/octet-stream",
                    request.Headers.CacheControl.ToString(), request.Headers["x-amz-acl"].ToString()), new());
                return Xml(200, new XElement(S3 + "InitiateMultipartUploadResult", new XElement(S3 + "Bucket", bucket), new XElement(S3 + "Key", key), new XElement(S3 + "UploadId", id)));
            }

            var uploadId = request.Query["uploadId"].ToString();
            if (!store.Uploads.TryGetValue(uploadId, out var upload))
            {
                return S3Error(404, "NoSuchUpload", "The specified upload does not exist.");
            }

            XDocument body;
            try
            {
                body = XDocument.Parse(Encoding.UTF8.GetString(await ReadS3BodyAsync(request)));
            }
            catch (System.Xml.XmlException)
            {
                return S3Error(400, "MalformedXML", "The XML you provided was not well-formed.");
            }

            // Parts are sorted here and their listed ETags are not compared, while S3 rejects
            // parts out of order (InvalidPartOrder), a wrong ETag, or a part below 5 MiB other
            // than the last (EntityTooSmall).
            var partNumbers = body.Descendants().Where(e => e.Name.LocalName == "PartNumber").Select(e => int.Parse(e.Value)).Order().ToList();
            if (partNumbers.Count == 0 || partNumbers.Any(n => !upload.Parts.ContainsKey(n)))
            {
                return S3Error(400, "InvalidPart", "One or more of the specified parts could not be found.");
            }

            var head = upload.Head;
            // The ETag is the MD5 of the joined content, while S3 builds a multipart ETag from the
            // part digests plus a dash and the part count.
            var stored = new StoredObject(bucket, key, partNumbers.SelectMany(n => upload.Parts[n].Content).ToArray(), head.ContentType, head.CacheControl, head.Acl);
            store.Objects[(bucket, key)] = stored;
            store.Uploads.TryRemove(uploadId, out _);
            return Xml(200, new XElement(S3 + "CompleteMultipartUploadResult", new XElement(S3 + "Location", $"{request.Scheme}://{request.Host}/{bucket}/{key}"),
                new XElement(S3 + "Bucket", bucket), new XElement(S3 + "Key", key), new XElement(S3 + "ETag", stored.ETag)));
        });

        // Only aborting an upload is served: a DELETE without a known uploadId gives NoSuchUpload,
        // where S3 deletes the object and answers 204 even for a missing key.
        app.MapDelete("/{bucket}/{**key}", (HttpRequest request) =>
            store.Uploads.TryRemove(request.Query["uploadId"].ToString(), out _)
                ? Results.NoContent()
                : S3Error(404, "NoSuchUpload", "The specified upload does not exist."));

        // Range and conditional headers are ignored and the whole object is always sent, where S3
        // answers a Range with 206 partial content.
        app.MapGet("/{bucket}/{**key}", (string bucket, string key, HttpResponse response) =>
        {
            if (!store.Objects.TryGetValue((bucket, key), out var stored))
            {
                return S3Error(404, "NoSuchKey", "The specified key does not exist.");
            }

            response.Headers.ETag = stored.ETag;
            response.Headers.CacheControl = stored.CacheControl;
            return Results.Bytes(stored.Content, stored.ContentType);
        });

        app.MapPost("/{bucket}", async (string bucket, HttpRequest request) =>
        {
            if (!request.Query.ContainsKey("delete"))
            {
                return S3Error(501, "NotImplemented", "Only the multi-object delete is served on a bucket POST.");
            }

            XDocument body;
            try
            {
                body = XDocument.Parse(Encoding.UTF8.GetString(await ReadS3BodyAsync(request)));
            }
            catch (System.Xml.XmlException)
            {
                return S3Error(400, "MalformedXML", "The XML you provided was not well-formed.");
            }

            var quiet = string.Equals(body.Root?.Element(S3 + "Quiet")?.Value ?? body.Root?.Element("Quiet")?.Value, "true", StringComparison.OrdinalIgnoreCase);
            var result = new XElement(S3 + "DeleteResult");
            foreach (var item in body.Descendants().Where(e => e.Name.LocalName == "Object"))
            {
                var key = item.Elements().FirstOrDefault(e => e.Name.LocalName == "Key")?.Value;
                if (string.IsNullOrEmpty(key))
                {
                    result.Add(new XElement(S3 + "Error", new XElement(S3 + "Key", key), new XElement(S3 + "Code", "InvalidArgument"), new XElement(S3 + "Message", "The key is empty.")));
                    continue;
                }

                // S3 reports a key as deleted whether or not it existed.
                store.Objects.TryRemove((bucket, key), out _);
                if (!quiet)
                {
                    result.Add(new XElement(S3 + "Deleted", new XElement(S3 + "Key", key)));
                }
            }

            return Xml(200, result);
        });

        app.MapPut("/{bucket}", async (string bucket, HttpRequest request) =>
        {
            if (!request.Query.ContainsKey("lifecycle"))
            {
                return Results.Ok();
            }

            XDocument body;
            try
            {
                body = XDocument.Parse(Encoding.UTF8.GetString(await ReadS3BodyAsync(request)));
            }
            catch (System.Xml.XmlException)
            {
                return S3Error(400, "MalformedXML", "The XML you provided was not well-formed.");
            }

            if (body.Root?.Name.LocalName != "LifecycleConfiguration" || !body.Root.Elements().Any(e => e.Name.LocalName == "Rule"))
            {
                return S3Error(400, "MalformedXML", "A lifecycle configuration needs at least one rule.");
            }

            store.Lifecycles[bucket] = body.ToString();
            return Results.Ok();
        });

        // Any other bucket GET, such as an object listing, gets NoSuchLifecycleConfiguration here,
        // while S3 serves ListObjects.
        app.MapGet("/{bucket}", (string bucket, HttpRequest request) =>
            request.Query.ContainsKey("lifecycle") && store.Lifecycles.TryGetValue(bucket, out var lifecycle)
                ? Results.Text(lifecycle, "application/xml")
                : S3Error(404, "NoSuchLifecycleConfiguration", "The lifecycle configuration does not exist."));

        return app;
    }

    private static object Errors(params (string Message, string? Field)[] errors) =>
        new { errors = errors.Select(e => new { message = e.Message, field = e.Field, help = (string?)null }) };

    private static IResult S3Error(int status, string code, string message) =>
        Xml(status, new XElement("Error", new XElement("Code", code), new XElement("Message", message)));

    private static IResult Xml(int status, XElement element) =>
        Results.Text(new XDocument(new XDeclaration("1.0", "UTF-8", null), element).Declaration + element.ToString(SaveOptions.DisableFormatting),
            "application/xml", Encoding.UTF8, status);

    private static async Task<string> ReadTextAsync(HttpRequest request)
    {
        using var reader = new StreamReader(request.Body, Encoding.UTF8);
        return await reader.ReadToEndAsync();
    }

    /// <summary>Reads an S3 body, taking apart the aws-chunked framing the SDK uses for streamed uploads.</summary>
    private static async Task<byte[]> ReadS3BodyAsync(HttpRequest request)
    {
        using var buffer = new MemoryStream();
        await request.Body.CopyToAsync(buffer);
        var raw = buffer.ToArray();
        var streaming = request.Headers["x-amz-content-sha256"].ToString().StartsWith("STREAMING-", StringComparison.Ordinal)
                        || request.Headers.ContentEncoding.ToString().Contains("aws-chunked", StringComparison.Ordinal);
        if (!streaming)
        {
            return raw;
        }

        using var decoded = new MemoryStream();
        var position = 0;
        while (position < raw.Length)
        {
            var lineEnd = IndexOfCrLf(raw, position);
            var header = Encoding.ASCII.GetString(raw, position, lineEnd - position);
            var size = Convert.ToInt32(header.Split(';')[0].Trim(), 16);
            position = lineEnd + 2;
            if (size == 0)
            {
                break; // trailing checksum headers follow
            }

            // Chunk signatures and trailing checksums are skipped, not verified as S3 does.
            decoded.Write(raw, position, size);
            position += size + 2;
        }

        return decoded.ToArray();
    }

    private static int IndexOfCrLf(byte[] data, int start)
    {
        for (var i = start; i < data.Length - 1; i++)
        {
            if (data[i] == '\r' && data[i + 1] == '\n')
            {
                return i;
            }
        }

        throw new InvalidDataException("An aws-chunked body ends inside a chunk header.");
    }

    private static IResult WithETag(this IResult result, string etag) => new ETagResult(result, etag);

    private sealed class ETagResult(IResult inner, string etag) : IResult
    {
        public Task ExecuteAsync(HttpContext httpContext)
        {
            httpContext.Response.Headers.ETag = etag;
            return inner.ExecuteAsync(httpContext);
        }
    }

    private sealed class Store
    {
        public ConcurrentQueue<ReceivedMail> Mails { get; } = new();
        public ConcurrentQueue<ReceivedSlackMessage> SlackMessages { get; } = new();
        public ConcurrentDictionary<(string Bucket, string Key), StoredObject> Objects { get; } = new();
        public ConcurrentDictionary<string, string> Lifecycles { get; } = new();
        public ConcurrentDictionary<string, (StoredObject Head, ConcurrentDictionary<int, StoredObject> Parts)> Uploads { get; } = new();
    }
}

public sealed record ReceivedMail(string ApiKey, JsonNode Mail);

public sealed record ReceivedSlackMessage(string Hook, string Text);

internal sealed record StoredObject(string Bucket, string Key, byte[] Content, string ContentType, string CacheControl, string Acl)
{
    public string ETag { get; } = "\"" + Convert.ToHexStringLower(MD5.HashData(Content)) + "\"";
}
