/*
 * Registers the printing, e-mail, Excel, Slack, media, error-code and REST-client services and
 * maps a /sample endpoint for each. AddSamplePrinting binds three option sections and fills the
 * Autofac container. MapSamplePrinting then exposes each service as one call that reads its input
 * from the body or query string and returns the service's answer. The REST client takes its
 * correlation id from IXCorrelationIdProvider when it is built, or a new Guid when none was set
 * there.
 */
using Autofac;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using RestSharp;
using Weltetor.Wildcat.Shared.Attributes;
using Weltetor.Wildcat.Shared.Clients;
using Weltetor.Wildcat.Shared.Clients.Models;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.MediaProviders;
using Weltetor.Wildcat.Shared.MediaProviders.Spaces;
using Weltetor.Wildcat.Shared.Services;
using Weltetor.Wildcat.Shared.Services.Email;
using Weltetor.Wildcat.Shared.Services.Email.SendGrid;
using Weltetor.Wildcat.Shared.Services.ErrorCodes;
using Weltetor.Wildcat.Shared.Services.Excel;
using Weltetor.Wildcat.Shared.Services.Printing;
using Weltetor.Wildcat.Shared.Services.Slack;
using Weltetor.Wildcat.Shared.ValueObjects.Printing;

/// <summary>
/// Receipt printing, e-mail, Excel, Slack, S3 media, a REST client and the error-code catalogue, with the
/// outside services at the HTTP stand-in (stubs/HttpStandIn) as appsettings.json says.
/// </summary>
public static class SamplePrinting
{
    public static void AddSamplePrinting(this WebApplicationBuilder builder)
    {
        builder.Services.Configure<EmailProviderOptions>(builder.Configuration.GetSection("EmailProvider"));
        builder.Services.Configure<SpacesOptions>(builder.Configuration.GetSection("Spaces"));
        builder.Services.Configure<SampleRestClientOptions>(builder.Configuration.GetSection("SampleRestClient"));
        builder.Services.AddSlackNotifications(builder.Configuration);
        builder.Host.ConfigureContainer<ContainerBuilder>(container =>
        {
            container.AddSlackNotifications();
            // Built once from the container's IConfiguration, so font paths are read on first
            // resolve and later configuration changes are not seen.
            container.Register(c => new SampleResourceService(c.Resolve<IConfiguration>())).As<IResourceService>().SingleInstance();
            container.RegisterType<ImagePrintService>().As<IImagePrintService>().SingleInstance();
            container.RegisterType<SendGridService>().As<IEmailService>().SingleInstance();
            // The Excel service is per lifetime scope, unlike the singletons around it, so each
            // request scope gets its own instance.
            container.RegisterType<OpenXmlExcelService>().As<IExcelService>().InstancePerLifetimeScope();
            container.RegisterType<SpacesClient>().As<IMediaClient>().SingleInstance();
            container.RegisterType<ErrorCodeService>().As<IErrorCodeService>().SingleInstance();
            // Per scope, each request scope gets a new client, and its correlation id is read only
            // when that client is constructed.
            container.RegisterType<SampleRestClient>().InstancePerLifetimeScope();
        });
    }

    public static void MapSamplePrinting(this WebApplication app)
    {
        // Body: a Print as Newtonsoft JSON; answer: the strips, bottom first, as base64 PNGs.
        app.MapPost("/sample/print", async (HttpRequest request, IImagePrintService printService, int width, int maxHeight,
            bool rotate, bool compress, CancellationToken cancellationToken) =>
        {
            // The body is read by hand and parsed with Newtonsoft into Print; width, maxHeight,
            // rotate and compress bind from the query string, and a missing one fails the binding.
            var print = JsonConvert.DeserializeObject<Print>(await new StreamReader(request.Body).ReadToEndAsync(cancellationToken));
            var strips = await printService.CreateImageFromPrintAsync(print, width, maxHeight, rotate, compress, cancellationToken);
            // Item1 is a strip's height and Item2 its image bytes, copied out with ToArray before
            // base64 encoding.
            return strips.Select(s => new { height = s.Item1, png = Convert.ToBase64String(s.Item2.ToArray()) });
        });

        // The raw body bytes go through the logo processor and come back as a PNG file response.
        app.MapPost("/sample/logo", async (HttpRequest request) =>
            Results.File(ReceiptLogoImageProcessor.ToPrintablePng(await ReadAllAsync(request)), "image/png"));

        app.MapPost("/sample/email", async (SampleEmail email, IEmailService emailService, CancellationToken cancellationToken) =>
            (await emailService.SendTemplateEmailsAsync(email.From, email.To, email.TemplateId, email.Payload, null, cancellationToken)).HttpStatusCode);

        // Rows come from the JSON body and sheet from the query string; the sheet name also names
        // the download, e.g. sheet=Orders gives Orders.xlsx.
        app.MapPost("/sample/excel", (List<SampleExportRow> rows, string sheet, IExcelService excelService) =>
            Results.File(excelService.CreateExcelFile(rows, sheet), "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", $"{sheet}.xlsx"));

        app.MapPost("/sample/slack", async (SampleSlack slack, ISlackNotificationService slackService, CancellationToken cancellationToken) =>
        {
            var message = SlackMessage.WithTitle(slack.Title);
            // Each field's key becomes a label and its value the text; an empty Fields dictionary
            // sends just the title.
            foreach (var (label, value) in slack.Fields)
            {
                message.AddField(label, value);
            }

            return await slackService.SendAsync(slack.Webhook, message, cancellationToken);
        });

        // Uploads the body under the key; with fromFile the body goes through a local file first.
        app.MapPost("/sample/media/{**key}", async (string key, bool? fromFile, HttpRequest request, IMediaClient media, CancellationToken cancellationToken) =>
        {
            // The whole body is buffered in memory first, for both upload paths.
            using var body = new MemoryStream(await ReadAllAsync(request));
            if (fromFile == true)
            {
                // GetTempFileName creates an empty file with a unique name; it is filled with the
                // body, uploaded by path and then deleted.
                var path = Path.GetTempFileName();
                await File.WriteAllBytesAsync(path, body.ToArray(), cancellationToken);
                await media.MultiPartUploadAsync(key, request.ContentType, path, cancellationToken);
                File.Delete(path);
            }
            else
            {
                // Otherwise the buffered stream is uploaded directly; the request's Content-Type
                // is passed on in both cases.
                await media.MultiPartUploadAsync(key, request.ContentType, body, cancellationToken);
            }

            return Results.NoContent();
        });

        app.MapPost("/sample/media-delete", async (List<string> keys, IMediaClient media, CancellationToken cancellationToken) =>
        {
            await media.DeleteAsync(keys, cancellationToken);
            return Results.NoContent();
        });

        app.MapPut("/sample/media-lifecycle", async (SampleLifecycle lifecycle, IMediaClient media, CancellationToken cancellationToken) =>
        {
            await media.ConfigureLifecyclePolicy(lifecycle.Name, lifecycle.Enabled, lifecycle.ExpireInDays,
                lifecycle.AbortIncompleteMultipartUploadInDays, lifecycle.Prefix, cancellationToken);
            return Results.NoContent();
        });

        app.MapGet("/sample/error-codes", (IErrorCodeService errorCodes, CancellationToken cancellationToken) =>
            errorCodes.GetErrorCodesAsync(cancellationToken));

        // Reads the Slack messages the stand-in got, through the REST base client.
        app.MapGet("/sample/rest/slack-messages", (SampleRestClient client, TenantTypes? tenantType, CancellationToken cancellationToken) =>
            client.Execute<List<SampleSlackRecord>>(new SampleRestRequest(tenantType ?? TenantTypes.Test), "received/slack", cancellationToken));
    }

    /// <summary>
    /// Copies the request body to memory without a cancellation token; an empty body gives an empty
    /// array.
    /// </summary>
    private static async Task<byte[]> ReadAllAsync(HttpRequest request)
    {
        using var buffer = new MemoryStream();
        await request.Body.CopyToAsync(buffer);
        return buffer.ToArray();
    }
}

/// <summary>
/// The calling service's resource files: font paths from the "Resources:Fonts" settings.
/// </summary>
public class SampleResourceService(IConfiguration configuration) : IResourceService
{
    public Dictionary<string, string> Images { get; } = new();

    /// <summary>
    /// Each child of Resources:Fonts becomes an entry, e.g. Resources:Fonts:Regular = fonts/r.ttf
    /// gives key Regular and value fonts/r.ttf; the null-forgiving operator lets a child with no
    /// value through as null.
    /// </summary>
    public Dictionary<string, string> Fonts { get; } = configuration.GetSection("Resources:Fonts").GetChildren()
        .ToDictionary(x => x.Key, x => x.Value!);
}

public record SampleEmail(string From, List<string> To, string TemplateId, Dictionary<string, string> Payload);

public record SampleSlack(string? Webhook, string Title, Dictionary<string, string> Fields);

public record SampleLifecycle(string Name, bool Enabled, int? ExpireInDays, int? AbortIncompleteMultipartUploadInDays, string Prefix);

public record SampleSlackRecord(string Hook, string Text);

/// <summary>
/// The Display Order values rank the properties Number 1, Name 2, Amount 3, which differs from
/// their declaration order.
/// </summary>
public class SampleExportRow : ExcelDataBaseModel
{
    [Display(Order = 2)] public string Name { get; set; } = "";

    [Display(Order = 1)] public int Number { get; set; }

    [Display(Order = 3)] public decimal Amount { get; set; }
}

/// <summary>
/// Both hosts default to empty strings when the SampleRestClient section leaves them out.
/// </summary>
public class SampleRestClientOptions : IRestClientOptions
{
    public string TestHost { get; set; } = "";

    public string LiveHost { get; set; } = "";
}

/// <summary>
/// Every request of this kind is a GET for the given tenant type.
/// </summary>
public class SampleRestRequest(TenantTypes type) : Request(type, Method.GET);

/// <summary>
/// The smallest client a calling service writes on the REST base client.
/// </summary>
public class SampleRestClient(Serilog.ILogger logger, IOptions<SampleRestClientOptions> options, IXCorrelationIdProvider correlation)
    : Weltetor.Wildcat.Shared.Clients.RestClient("SampleRestClient", logger, options.Value, (correlation.CorrelationId ?? Guid.NewGuid()).ToString());
