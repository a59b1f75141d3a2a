/*
 * Registers the authentication schemes, the authorization policies and the services behind them,
 * then maps endpoints that exercise each one. AddSampleAuthentication binds the options, generates
 * a private key when none is configured, adds four handler schemes with the API-token scheme as
 * default, and defines six policies. Policies with custom requirements pass only through the
 * authorization handlers registered in the container. UseSampleAuthentication adds the
 * authentication and authorization middleware and then the endpoints. Among these, /auth/users
 * creates a user with the tenant-user claim, and /auth/sign-in returns the token for that user.
 */
using System.Security.Cryptography;
using Autofac;
using FirebaseAdmin.Auth;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Weltetor.Wildcat.Shared.Attributes;
using Weltetor.Wildcat.Shared.Authentication.AuthenticationHandler;
using Weltetor.Wildcat.Shared.Authentication.AuthenticationHandler.Deliverect;
using Weltetor.Wildcat.Shared.Authentication.AuthenticationHandler.Lockers.Penguin;
using Weltetor.Wildcat.Shared.Authentication.AuthorizationHandlers;
using Weltetor.Wildcat.Shared.Authentication.Constants;
using Weltetor.Wildcat.Shared.Authentication.Firebase;
using Weltetor.Wildcat.Shared.Authentication.HttpContexts;
using Weltetor.Wildcat.Shared.Authentication.Models;
using Weltetor.Wildcat.Shared.Authentication.Services;
using Weltetor.Wildcat.Shared.Authentication.Services.AuthenticationProviders;
using Weltetor.Wildcat.Shared.Authentication.Services.Wolt;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Models.ApiTokens;
using Weltetor.Wildcat.Shared.ValueObjects;
using WildcatAuthenticationOptions = Weltetor.Wildcat.Shared.Authentication.AuthenticationOptions;

namespace SampleService;

/// <summary>
/// The host's part of authentication: the schemes, the authorization handlers, the request identity and Firebase
/// (the FirebaseAdmin stand-in), with settings under "Authentication" and "SampleAuthentication".
/// </summary>
public static class SampleAuthentication
{
    public static void AddSampleAuthentication(this WebApplicationBuilder builder)
    {
        builder.Services.Configure<WildcatAuthenticationOptions>(builder.Configuration.GetSection("Authentication"));
        // PostConfigure runs after every Configure call, so it sees the values bound from
        // "Authentication" and fills only what is missing.
        builder.Services.PostConfigure<WildcatAuthenticationOptions>(options =>
        {
            // There is no Firebase project here: without a configured service-account key one is made at start, and the
            // Firebase stand-in signs its tokens with it.
            var credentials = options.FirebaseCredentials ??= new WildcatAuthenticationOptions.FirebaseCredentialDetails();

            // A key is made only when none is set, so each process start without a configured key
            // produces a different key.
            if (string.IsNullOrEmpty(credentials.Private_key))
            {
                // The RSA object is disposed once its 2048-bit key has been exported as PKCS#8 PEM
                // text.
                using var rsa = RSA.Create(2048);
                credentials.Private_key = rsa.ExportPkcs8PrivateKeyPem();
            }
        });

        builder.Services.AddHttpContextAccessor();
        // UseAuthentication authenticates each request with this default scheme; the TenantUser
        // and Customer policies name no scheme, so they judge the user it produces.
        builder.Services.AddAuthentication(ApiTokenAuthenticationDefaults.Scheme)
            .AddScheme<AuthenticationSchemeOptions, ApiTokenAuthenticationHandler>(ApiTokenAuthenticationDefaults.Scheme, null)
            .AddScheme<AuthenticationSchemeOptions, BasicAuthenticationHandler>(BasicAuthenticationDefaults.Scheme, null)
            .AddScheme<AuthenticationSchemeOptions, DeliverectHmacAuthenticationHandler>(DeliverectHmacAuthenticationDefaults.Scheme, null)
            .AddScheme<AuthenticationSchemeOptions, PenguinLockersAuthenticationHandler>(PenguinLockersAuthenticationDefaults.Scheme, null);

        // Read once at start-up and captured by the policy, so a change to this setting takes
        // effect only after a restart.
        var basicUser = builder.Configuration["SampleAuthentication:BasicPolicyUser"]!;
        builder.Services.AddAuthorization(options =>
        {
            options.AddPolicy("ApiToken", policy => policy.AddAuthenticationSchemes(ApiTokenAuthenticationDefaults.Scheme).RequireAuthenticatedUser());
            // Authenticating is not enough here: the UserRequirement must also be met, which only
            // an IAuthorizationHandler from the container can do.
            options.AddPolicy("BasicUser", policy => policy.AddAuthenticationSchemes(BasicAuthenticationDefaults.Scheme).AddRequirements(new UserRequirement(basicUser)));
            options.AddPolicy("Deliverect", policy => policy.AddAuthenticationSchemes(DeliverectHmacAuthenticationDefaults.Scheme).RequireAuthenticatedUser());
            options.AddPolicy("Penguin", policy => policy.AddAuthenticationSchemes(PenguinLockersAuthenticationDefaults.Scheme).RequireAuthenticatedUser());
            // A requirement that no registered handler marks as met makes the policy fail, so
            // these two claim policies depend on the handlers registered below.
            options.AddPolicy("TenantUser", policy => policy.AddRequirements(new ClaimsRequirement(Claims.TenantUser)));
            options.AddPolicy("Customer", policy => policy.AddRequirements(new ClaimsRequirement(Claims.Customer)));
        });

        builder.Host.ConfigureContainer<ContainerBuilder>(container =>
        {
            // One instance per scope serves both interfaces, so the user-id provider and the
            // HTTP-context service see the same state within a request.
            container.RegisterType<HttpContextService>().As<IHttpContextService>().As<Weltetor.Wildcat.Shared.Services.Permissions.IUserIdProvider>().InstancePerLifetimeScope();
            container.RegisterType<FirebaseAuthenticationService>().As<IAuthenticationProviderService>().InstancePerLifetimeScope();
            container.RegisterType<FirebaseCustomClaimService>().As<IProviderCustomClaimService>().InstancePerLifetimeScope();
            container.RegisterType<AppSettingsBasicAuthenticationService>().As<IBasicAuthenticationService>().SingleInstance();
            // A single instance, so the token list is read from configuration once and later edits
            // are not seen.
            container.RegisterType<SampleApiTokenArchiveRepository>().As<IApiTokenArchiveRepository>().SingleInstance();
            container.RegisterType<ClaimRequirementHandler>().As<IAuthorizationHandler>().InstancePerLifetimeScope();
            container.RegisterType<ClaimsOrRequirementHandler>().As<IAuthorizationHandler>().InstancePerLifetimeScope();
            container.RegisterType<UserRequirementHandler>().As<IAuthorizationHandler>().InstancePerLifetimeScope();
        });
    }

    public static void UseSampleAuthentication(this WebApplication app)
    {
        // Authentication must come before authorization, because the policies judge the user it
        // sets.
        app.UseAuthentication();
        app.UseAuthorization();

        // Request identity as the library reads it.
        app.MapGet("/auth/me", async (IHttpContextService httpContextService, CancellationToken cancellationToken) =>
        {
            var context = await httpContextService.GetHttpContextAsync(cancellationToken);

            return new
            {
                type = context.Type.ToString(),
                providerUserId = context.DecodedToken?.ProviderUserId,
                signInProvider = context.DecodedToken?.SignInProvider,
                claims = context.DecodedToken?.Claims?.Keys,
                apiToken = context.ApiToken?.Name,
                basicAuthUser = context.BasicAuthUser?.Name
            };
        });

        app.MapGet("/auth/api-token", (HttpContext context) => new { name = context.User.Identity!.Name }).RequireAuthorization("ApiToken");
        // The cast throws unless HttpContext.Items holds an IBasicAuthUser under "BasicAuthUser";
        // the endpoint is reached only after the BasicUser policy has passed.
        app.MapGet("/auth/basic", (HttpContext context) => new { name = ((IBasicAuthUser)context.Items["BasicAuthUser"]!).Name }).RequireAuthorization("BasicUser");
        // Both handlers return an empty 200, so the policy alone decides whether a caller gets 200
        // or an error status.
        app.MapPost("/auth/deliverect", () => Results.Ok()).RequireAuthorization("Deliverect");
        app.MapPost("/auth/penguin", () => Results.Ok()).RequireAuthorization("Penguin");
        app.MapGet("/auth/tenant-user", () => Results.Ok()).RequireAuthorization("TenantUser");

        app.MapPost("/auth/wolt", async (HttpRequest request, IConfiguration configuration, CancellationToken cancellationToken) =>
        {
            // The whole request body is read as text and validated as the webhook token against
            // the configured secret; a failed check gives 401.
            var token = await new StreamReader(request.Body).ReadToEndAsync(cancellationToken);

            return await WoltWebhookValidationService.ValidateRequestAsync(configuration["SampleAuthentication:WoltSecretKey"], token, cancellationToken)
                ? Results.Ok()
                : Results.Unauthorized();
        });

        // Firebase user management: a user with the tenant-user ("admin") claim.
        app.MapPost("/auth/users", async (SampleUser user, IAuthenticationProviderService providerService, IProviderCustomClaimService claimService) =>
        {
            // The user is created first, and the tenant-user claim is added in a separate call
            // using the provider's new user id.
            var created = await providerService.CreateUserAsync(new PersonalName(user.FirstName, user.LastName), new EmailAddress(user.Email), new Password(user.Password));
            await claimService.AddTenantUserClaim(created.ProviderUserId);

            return new { providerUserId = created.ProviderUserId };
        });

        // The client's sign-in, here against the Firebase stand-in: gives the ID token to send as "Authorization: Bearer".
        app.MapPost("/auth/sign-in", async (SampleUser user) => new { idToken = await FirebaseAuth.DefaultInstance!.SignInWithPasswordAsync(user.Email, user.Password) });
    }
}

/// <summary>
/// The request body for both /auth/users and /auth/sign-in; only /auth/users reads the two name
/// fields.
/// </summary>
public record SampleUser(string Email, string Password, string FirstName, string LastName);

/// <summary>
/// An endpoint open to a tenant user or a customer, whichever claim the bearer token holds.
/// </summary>
[ApiController]
[Route("auth/any")]
public class SampleAuthorizeAnyController : ControllerBase
{
    [HttpGet]
    [AuthorizeAny("TenantUser", "Customer")]
    public IActionResult Get() => Ok();
}

/// <summary>
/// The calling service's API-token store, here the tokens listed under "SampleAuthentication:ApiTokens".
/// </summary>
public class SampleApiTokenArchiveRepository : IApiTokenArchiveRepository
{
    /// <summary>
    /// Filled once in the constructor; the lookups below only read it.
    /// </summary>
    private readonly List<ApiTokenDto> _tokens;

    public SampleApiTokenArchiveRepository(IConfiguration configuration)
    {
        // Every child entry must hold Id, TenantId and AccessToken as GUID text and a Name, or
        // construction throws; IsDisabled defaults to false when absent, and both timestamps are
        // set to the load time.
        _tokens = configuration.GetSection("SampleAuthentication:ApiTokens").GetChildren()
            .Select(i => new ApiTokenDto(Guid.Parse(i["Id"]!), Guid.Parse(i["TenantId"]!), null, DateTime.UtcNow, DateTime.UtcNow, null, i["Name"]!,
                Guid.Parse(i["AccessToken"]!), bool.Parse(i["IsDisabled"] ?? "false"), Guid.Empty, default(IntegrationTypes), null))
            .ToList();
    }

    /// <summary>
    /// An unknown id gives null; if the configuration lists an id twice, the first entry wins.
    /// </summary>
    public Task<ApiTokenDto?> GetByIdAsync(Guid id, CancellationToken cancellationToken) => Task.FromResult(_tokens.FirstOrDefault(i => i.Id == id));

    /// <summary>
    /// Compares the whole access-token GUID; an unmatched token gives null, which leaves the caller
    /// without a matching token.
    /// </summary>
    public Task<ApiTokenDto?> GetByAccessTokenAsync(Guid accessToken, CancellationToken cancellationToken) => Task.FromResult(_tokens.FirstOrDefault(i => i.AccessToken == accessToken));
}
