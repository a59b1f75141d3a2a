using Autofac;
using Weltetor.Wildcat.Shared.Authentication.HttpContexts;
using Weltetor.Wildcat.Shared.ConfigurationOptions;
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.Models.ClientContexts;
using Weltetor.Wildcat.Shared.RateLimiting;
using Weltetor.Wildcat.Shared.RateLimiting.Admission;
using Weltetor.Wildcat.Shared.Services.ClientContexts;
using ClientHttpContext = Weltetor.Wildcat.Shared.Models.HttpContexts.HttpContext;

namespace SampleService;

/// <summary>
/// Joins rate limiting: the concurrency limiters (settings under "RateLimiting") and admission control over the
/// cache's Redis (settings under "AdmissionControl", namespace the service name unless set there).
/// </summary>
public static class SampleRateLimiting
{
    public static void AddSampleRateLimiting(this WebApplicationBuilder builder)
    {
        builder.Services.AddRateLimiter(options =>
            options.AddConcurrencyRateLimiters<SampleClientContext>(builder.Configuration.GetSection("RateLimiting").Get<RateLimitingOptions>()!));
        builder.Services.AddAdmissionControl(builder.Configuration, builder.Configuration["ServiceName"]!);
        builder.Host.ConfigureContainer<ContainerBuilder>(container =>
        {
            container.RegisterDistributedRateLimitStore();
            container.RegisterType<SampleClientContextService>().As<IClientContextService<SampleClientContext>>().InstancePerLifetimeScope();
        });
    }

    /// <summary>Admission runs before authentication, so it can charge the failed sign-ins of anonymous callers.</summary>
    public static void UseSampleRateLimiting(this WebApplication app)
    {
        app.UseAdmissionControl();
        app.UseRateLimiter();

        // Held open for delayMs, so concurrent calls meet the limiter.
        app.MapGet("/rate-limit/menu-tree", async (int? delayMs, CancellationToken ct) =>
        {
            await Task.Delay(delayMs ?? 0, ct);
            return Results.Ok();
        }).RequireRateLimiting("MenuTreeConcurrency");
        app.MapGet("/rate-limit/orders", () => Results.Ok()).RequireRateLimiting("GlobalConcurrency");
        // An integration's endpoint: admission counts it against the API token's buckets.
        app.MapGet("/rate-limit/integration", (HttpContext context) => new { name = context.User.Identity!.Name }).RequireAuthorization("ApiToken");
    }
}

/// <summary>The client values the request's headers carry, through the library's request identity.</summary>
public sealed class SampleClientContext(ClientHttpContext httpContext) : IClientContext
{
    public ClientHttpContext HttpContext { get; } = httpContext;
    public string? AcceptLanguage => Header("accept-language");
    public Guid? ClientId => Guid.TryParse(Header("clientid"), out var id) ? id : null;
    public string? Client => Header("client");
    public string? ClientVersion => Header("client-version");
    public string? UserAgent => Header("user-agent");
    public Version? ParsedClientVersion => Version.TryParse(ClientVersion, out var version) ? version : null;

    private string? Header(string name) => HttpContext.Headers.GetValueOrDefault(name);
}

public sealed class SampleClientContextService(IHttpContextService httpContextService) : IClientContextService<SampleClientContext>
{
    public async Task<SampleClientContext?> GetClientContextAsync(CancellationToken cancellationToken) =>
        new(await httpContextService.GetHttpContextAsync(cancellationToken));
}
