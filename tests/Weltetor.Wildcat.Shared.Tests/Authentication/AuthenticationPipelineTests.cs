using System.IdentityModel.Tokens.Jwt;
using System.Net;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using Autofac;
using FirebaseAdmin;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json.Linq;
using Weltetor.Wildcat.Shared.Authentication.Constants;
using Weltetor.Wildcat.Shared.Authentication.HttpContexts;
using Weltetor.Wildcat.Shared.Authentication.Services;
using Weltetor.Wildcat.Shared.Authentication.Services.AuthenticationProviders;
using Weltetor.Wildcat.Shared.Authentication.Services.Defaults;
using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.Models.ApiTokens;
using Weltetor.Wildcat.Shared.Models.HttpContexts;
using Weltetor.Wildcat.Shared.ValueObjects;
using Xunit;

namespace Weltetor.Wildcat.Shared.Tests.Authentication;

/// <summary>
/// The schemes, handlers, request identity and Firebase as the sample service joins them (settings from its appsettings.json).
/// </summary>
public class AuthenticationPipelineTests : IClassFixture<SampleServiceFactory>
{
    private const string AccessToken = "3f2b8c1d-6e4a-4b7f-9c0d-2a1e5f8b7c63";
    private const string WoltKey = "sample-wolt-secret-key-of-at-least-fifty-characters-0123456789";
    private readonly SampleServiceFactory _factory;
    private readonly HttpClient _client;

    public AuthenticationPipelineTests(SampleServiceFactory factory)
    {
        _factory = factory;
        _client = factory.CreateClient();
    }

    [Fact]
    public async Task Schemes_AuthenticateTheirRequests()
    {
        Assert.Equal("sample-integration", (await Get("/auth/api-token", ("Access-Token", AccessToken))).Value<string>("name"));
        Assert.Equal("Dashboard-User", (await Get("/auth/basic", ("Authorization", Basic("dashboard:dashboard-password")))).Value<string>("name"));
        Assert.Equal(HttpStatusCode.OK, await Deliverect("{\"orderId\":\"1\"}", Hmac("{\"orderId\":\"1\"}")));
        Assert.Equal(HttpStatusCode.OK, await Send(HttpMethod.Post, "/auth/penguin", ("Authorization", "Bearer sample-penguin-bearer-token")));
    }

    [Fact]
    public async Task Schemes_RefuseBadCredentials()
    {
        Assert.Equal(HttpStatusCode.Unauthorized, await Deliverect("{\"orderId\":\"1\"}", Hmac("{\"orderId\":\"2\"}")));
        Assert.Equal(HttpStatusCode.Unauthorized, await Send(HttpMethod.Get, "/auth/basic", ("Authorization", Basic("dashboard:wrong"))));
        // Not Base64: the request identity finds no user instead of throwing out of the authorization handler.
        Assert.Equal(HttpStatusCode.Unauthorized, await Send(HttpMethod.Get, "/auth/basic", ("Authorization", "Basic !!!")));
        Assert.Equal(HttpStatusCode.Unauthorized, await Send(HttpMethod.Get, "/auth/api-token", ("Access-Token", Guid.NewGuid().ToString())));
    }

    [Fact]
    public async Task ClaimRequirements_PassWithTheClaim()
    {
        var token = await SignUp();

        Assert.Equal(HttpStatusCode.OK, await Send(HttpMethod.Get, "/auth/tenant-user", ("Authorization", $"Bearer {token}")));
        Assert.Equal(HttpStatusCode.OK, await Send(HttpMethod.Get, "/auth/any", ("Authorization", $"Bearer {token}")));
    }

    [Fact]
    public async Task ClaimRequirements_FailWithoutTheClaim_SuperadminPassesAll()
    {
        var email = $"{Guid.NewGuid():N}@example.com";
        var (provider, claims) = Firebase();
        var user = await provider.CreateUserAsync(new PersonalName("No", "Claims"), new EmailAddress(email), new Password("secret-pass"));
        var plain = await FirebaseAdmin.Auth.FirebaseAuth.DefaultInstance!.SignInWithPasswordAsync(email, "secret-pass");

        Assert.Equal(HttpStatusCode.Unauthorized, await Send(HttpMethod.Get, "/auth/tenant-user", ("Authorization", $"Bearer {plain}")));
        Assert.Equal(HttpStatusCode.Unauthorized, await Send(HttpMethod.Get, "/auth/any", ("Authorization", $"Bearer {plain}")));

        await claims.AddAdminClaim(user.ProviderUserId);
        var superadmin = await FirebaseAdmin.Auth.FirebaseAuth.DefaultInstance!.SignInWithPasswordAsync(email, "secret-pass");

        Assert.Equal(HttpStatusCode.OK, await Send(HttpMethod.Get, "/auth/tenant-user", ("Authorization", $"Bearer {superadmin}")));
        Assert.Equal(HttpStatusCode.OK, await Send(HttpMethod.Get, "/auth/any", ("Authorization", $"Bearer {superadmin}")));
    }

    [Fact]
    public async Task RequestIdentity_ReadsBearerApiTokenAndBasic()
    {
        var token = await SignUp();

        var bearer = await Get("/auth/me", ("Authorization", $"Bearer {token}"));
        Assert.Equal("BearerToken", bearer.Value<string>("type"));
        Assert.Equal("password", bearer.Value<string>("signInProvider"));
        Assert.Contains(Claims.TenantUser, bearer["claims"]!.Values<string>());
        Assert.Equal("sample-integration", (await Get("/auth/me", ("Access-Token", AccessToken))).Value<string>("apiToken"));
        Assert.Equal("Dashboard-User", (await Get("/auth/me", ("Authorization", Basic("dashboard:dashboard-password")))).Value<string>("basicAuthUser"));
    }

    [Fact]
    public async Task RequestIdentity_ProviderNoneAndBadTokensGiveNoUser()
    {
        var accessor = new HttpContextAccessor { HttpContext = new DefaultHttpContext() };
        accessor.HttpContext.Request.Headers.Authorization = "Bearer anything";
        using var scope = _factory.Services.GetRequiredService<ILifetimeScope>().BeginLifetimeScope();
        var service = new HttpContextService(accessor, new DefaultAuthenticationProviderService(), scope.Resolve<IBasicAuthenticationService>(), scope.Resolve<IApiTokenArchiveRepository>());

        Assert.Equal(new(null!, HttpContextTypes.BearerToken), await service.GetProviderUserIdAsync(CancellationToken.None));
        Assert.Null((await Get("/auth/me", ("Authorization", "Bearer not.a.token"))).Value<string>("providerUserId"));
    }

    [Fact]
    public async Task Firebase_ManagesUsersTokensAndLinks()
    {
        var (provider, _) = Firebase();
        var email = new EmailAddress($"{Guid.NewGuid():N}@example.com");
        var user = await provider.CreateUserAsync(new PersonalName("Ann", "Lee"), email, new Password("secret-pass"));

        await provider.UpdateUserAsync(user.ProviderUserId, email, new PersonalName("Ann", "Berg"), true);
        await provider.DisableUserAsync(user.ProviderUserId, true);
        var updated = await provider.GetUserByEmailAsync(email);
        Assert.Equal(("Ann Berg", true, true, "password"), (updated.DisplayName.ToString(), updated.EmailVerified, updated.Disabled, updated.ProviderInfos.Single().ProviderId));
        await provider.UpdateUserAsync(user.ProviderUserId, email, new PersonalName("Ann", "Lee"));
        var renamed = await provider.GetUserByEmailAsync(email);
        Assert.Equal(("Ann Lee", true), (renamed.DisplayName.ToString(), renamed.EmailVerified));

        Assert.Contains("mode=resetPassword", await provider.PasswordReset(email));
        Assert.Contains("mode=verifyEmail", await provider.GenerateEmailVerificationLink(email));
        var customToken = new JwtSecurityTokenHandler().ReadJwtToken(await provider.CreateCustomTokenAsync(user.ProviderUserId));
        Assert.Equal(user.ProviderUserId, customToken.Claims.Single(i => i.Type == "uid").Value);

        await provider.Reverse();
        Assert.Null(await provider.GetUserByProviderUserIdAsync(user.ProviderUserId));
    }

    [Fact]
    public async Task Firebase_ErrorPaths()
    {
        var (provider, claims) = Firebase();
        var email = new EmailAddress($"{Guid.NewGuid():N}@example.com");
        await provider.CreateUserAsync(new PersonalName("Ann", "Lee"), email, new Password("secret-pass"));

        var duplicate = await Assert.ThrowsAsync<FirebaseAdmin.Auth.FirebaseAuthException>(() => provider.CreateUserAsync(new PersonalName("B", "C"), email, new Password("secret-pass")));
        Assert.Equal(ErrorCode.AlreadyExists, duplicate.ErrorCode);
        Assert.Null(await provider.GetUserByEmailAsync(new EmailAddress("nobody@example.com")));
        await Assert.ThrowsAsync<NotFoundException>(() => provider.UpdateUserPasswordAsync("missing-uid", new Password("secret-pass")));
        await Assert.ThrowsAsync<NotFoundException<FirebaseAdmin.Auth.UserRecord>>(() => claims.AddTenantUserClaim("missing-uid"));
        Assert.Null(await provider.DecodeTokenAsync("a.b.c", CancellationToken.None));
    }

    [Fact]
    public async Task CustomClaims_KeepOtherRoles_RemovingTheLastRoleDeletesTheUser()
    {
        var (provider, claims) = Firebase();
        var first = await provider.CreateUserAsync(new PersonalName("A", "B"), new EmailAddress($"{Guid.NewGuid():N}@example.com"), new Password("secret-pass"));
        var second = await provider.CreateUserAsync(new PersonalName("C", "D"), new EmailAddress($"{Guid.NewGuid():N}@example.com"), new Password("secret-pass"));

        await claims.AddTenantUserClaim(first.ProviderUserId);
        await claims.AddCustomerClaim(first.ProviderUserId);
        await claims.AddAdminClaim(first.ProviderUserId);
        await claims.DeleteCustomerClaim(first.ProviderUserId);
        var record = await FirebaseAdmin.Auth.FirebaseAuth.DefaultInstance!.GetUserAsync(first.ProviderUserId);
        Assert.Equal([Claims.TenantUser, Claims.Admin], record.CustomClaims.Keys.Order());

        await claims.AddCustomerClaim(second.ProviderUserId);
        await claims.DeleteCustomerClaim(second.ProviderUserId);
        Assert.Null(await provider.GetUserByProviderUserIdAsync(second.ProviderUserId));
    }

    [Fact]
    public async Task Webhooks_WoltTokenSignedWithTheKey()
    {
        Assert.Equal(HttpStatusCode.OK, (await _client.PostAsync("/auth/wolt", new StringContent(Wolt(WoltKey, DateTime.UtcNow.AddMinutes(5))))).StatusCode);
    }

    [Fact]
    public async Task Webhooks_WoltRefusesAnotherKeyAndAShortSecret()
    {
        var otherKey = WoltKey.Replace("sample", "others");
        Assert.Equal(HttpStatusCode.Unauthorized, (await _client.PostAsync("/auth/wolt", new StringContent(Wolt(otherKey, DateTime.UtcNow.AddMinutes(5))))).StatusCode);
        await Assert.ThrowsAsync<ArgumentException>(() => Weltetor.Wildcat.Shared.Authentication.Services.Wolt.WoltWebhookValidationService.ValidateRequestAsync("short", Wolt(WoltKey, DateTime.UtcNow), CancellationToken.None));
    }

    private (IAuthenticationProviderService Provider, IProviderCustomClaimService Claims) Firebase()
    {
        var scope = _factory.Services.GetRequiredService<ILifetimeScope>().BeginLifetimeScope();
        return (scope.Resolve<IAuthenticationProviderService>(), scope.Resolve<IProviderCustomClaimService>());
    }

    private async Task<string> SignUp()
    {
        var user = new { email = $"{Guid.NewGuid():N}@example.com", password = "secret-pass", firstName = "Ann", lastName = "Lee" };
        (await _client.PostAsJsonAsync("/auth/users", user)).EnsureSuccessStatusCode();
        var signIn = await _client.PostAsJsonAsync("/auth/sign-in", user);

        return JObject.Parse(await signIn.Content.ReadAsStringAsync()).Value<string>("idToken")!;
    }

    private async Task<JObject> Get(string path, params (string Name, string Value)[] headers)
    {
        var response = await _client.SendAsync(Request(HttpMethod.Get, path, headers));
        response.EnsureSuccessStatusCode();

        return JObject.Parse(await response.Content.ReadAsStringAsync());
    }

    private async Task<HttpStatusCode> Send(HttpMethod method, string path, params (string Name, string Value)[] headers)
    {
        return (await _client.SendAsync(Request(method, path, headers))).StatusCode;
    }

    private async Task<HttpStatusCode> Deliverect(string body, string signature)
    {
        var request = Request(HttpMethod.Post, "/auth/deliverect", ("X-Server-Authorization-Hmac-Sha256", signature));
        request.Content = new StringContent(body, Encoding.UTF8, "application/json");

        return (await _client.SendAsync(request)).StatusCode;
    }

    private static HttpRequestMessage Request(HttpMethod method, string path, params (string Name, string Value)[] headers)
    {
        var request = new HttpRequestMessage(method, path);

        foreach (var (name, value) in headers)
        {
            request.Headers.TryAddWithoutValidation(name, value);
        }

        return request;
    }

    private static string Basic(string credentials) => $"Basic {Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials))}";

    private static string Hmac(string body) => Convert.ToHexString(HMACSHA256.HashData(Encoding.UTF8.GetBytes("sample-deliverect-hmac-key"), Encoding.UTF8.GetBytes(body)));

    private static string Wolt(string key, DateTime expires)
    {
        var credentials = new SigningCredentials(new SymmetricSecurityKey(Encoding.UTF8.GetBytes(key)), SecurityAlgorithms.HmacSha256);

        return new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(claims: [new("order", "1")], notBefore: expires.AddMinutes(-10), expires: expires, signingCredentials: credentials));
    }
}
