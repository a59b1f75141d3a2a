/*
 * Checks the sample's /mongo/permissions endpoint against documents seeded into the sample
 * database. SeedAsync writes an outlet for each tenant, a permission group holding the per-test
 * permission id, a tenant user and document for the API token, and three logins created through
 * the fixture's /auth endpoints, returning bearer tokens for a manager and a cashier. CheckAsync
 * sends the permission id plus a query and one header, and GrantedAsync additionally requires 200
 * and returns the JSON body. Each test instance draws fresh ids and a fresh PIN, so runs sharing
 * the database don't collide, except for the fixed API token, which is deleted and reinserted on
 * each seed.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Microsoft.Extensions.DependencyInjection;
using MongoDB.Bson;
using MongoDB.Driver;
using Weltetor.Wildcat.Shared.Services.Permissions;
using Xunit;

namespace Weltetor.Wildcat.Shared.Tests.MongoDb;

/// <summary>
/// The sample's permission checks (AddPermissions → PermissionService → MongoDbPermissionUserProvider) over the
/// permission views, with users, tenant users, an outlet, a permission group and the sample's API token stored
/// as the views read them: a manager holding permission P at tenant T through a group, a cashier without it,
/// the manager's PIN.
/// </summary>
[Collection("MongoDb")]
public class MongoDbPermissionTests(MongoDbStandInFixture fixture)
{
    /// <summary>
    /// Fixed, so the token lookup finds the ApiToken document SeedAsync stores under it; SeedAsync
    /// deletes earlier copies first because every seed reuses the value.
    /// </summary>
    private const string SampleAccessToken = "3f2b8c1d-6e4a-4b7f-9c0d-2a1e5f8b7c63";
    /// <summary>
    /// Tenant that owns the API token, its outlet and its tenant user; the granted token checks
    /// query this tenant.
    /// </summary>
    private static readonly Guid SampleTokenTenant = new("7e1d2c3b-4a59-4f68-8e7d-6c5b4a392817");
    /// <summary>
    /// New for each test instance, so each test seeds its own tenant, outlet, group and permission
    /// in the shared database.
    /// </summary>
    private readonly Guid _permissionId = Guid.NewGuid(), _tenantId = Guid.NewGuid(), _outlet = Guid.NewGuid(), _group = Guid.NewGuid(), _manager = Guid.NewGuid();
    private readonly Guid _apiTenantUser = Guid.NewGuid(), _apiOutlet = Guid.NewGuid(), _apiLogin = Guid.NewGuid();
    /// <summary>
    /// Six digits from 100000 to 999998, as Next excludes its upper bound, so it never equals the
    /// PIN 0 that the denial test sends.
    /// </summary>
    private readonly string _pin = Random.Shared.Next(100000, 999999).ToString();

    /// <summary>
    /// Starts every document with null Deleted and Disabled fields, then lays the given fields over
    /// them, so a caller can still override either one.
    /// </summary>
    private static BsonDocument Document(params (string Name, BsonValue Value)[] fields)
    {
        var document = new BsonDocument { { "Deleted", BsonNull.Value }, { "Disabled", BsonNull.Value } };
        foreach (var (name, value) in fields)
        {
            document[name] = value;
        }

        return document;
    }

    /// <summary>
    /// A null pin gives an empty Authentications array, and a non-null one gives a single entry of
    /// AuthenticationType 1; a null identityUserId is stored as BSON null rather than left out.
    /// </summary>
    private static BsonDocument TenantUser(Guid id, Guid tenantId, Guid? identityUserId, string? pin, Guid? group, Guid? outletId) => Document(
        ("Id", id.ToString()), ("TenantId", tenantId.ToString()), ("IdentityUserId", identityUserId?.ToString() ?? (BsonValue)BsonNull.Value),
        ("Authentications", pin == null ? new BsonArray() : new BsonArray { new BsonDocument { { "AuthenticationType", 1 }, { "Authentication", pin } } }),
        ("IntegrationId", BsonNull.Value), ("IntegrationType", BsonNull.Value), ("IsTenantAdmin", false),
        ("Outlets", outletId == null ? new BsonArray() : new BsonArray { new BsonDocument("OutletId", outletId.ToString()) }),
        ("PermissionGroups", group == null ? new BsonArray() : new BsonArray { new BsonDocument { { "PermissionGroupId", group.ToString() }, { "OutletId", BsonNull.Value } } }));

    /// <summary>Stores a Firebase stand-in user as an identity user with a tenant user of T; gives its bearer token.</summary>
    private async Task<string> UserAsync(IMongoDatabase database, Guid id, string name, string? pin, Guid? group)
    {
        var user = new { Email = $"{name}-{Guid.NewGuid():N}@example.com", Password = "secret-password", FirstName = name, LastName = "Tester" };
        // Registers the login through /auth/users and keeps the providerUserId it returns, which
        // links the identity user stored below to that login.
        var providerUserId = (string)(await (await fixture.Client.PostAsJsonAsync("/auth/users", user)).Content.ReadFromJsonAsync<JsonObject>())!["providerUserId"]!;
        await database.GetCollection<BsonDocument>("IdentityUser").InsertOneAsync(Document(("Id", id.ToString()),
            ("Authentications", new BsonArray { new BsonDocument { { "Provider", 0 }, { "ProviderUserId", providerUserId } } }),
            ("Name", new BsonDocument { { "FirstName", name }, { "LastName", "Tester" } }), ("Email", new BsonDocument("Email", user.Email))));
        // Every login made here also gets a tenant user in tenant T at _outlet, whether or not it
        // has a PIN or group.
        await database.GetCollection<BsonDocument>("TenantUser").InsertOneAsync(TenantUser(Guid.NewGuid(), _tenantId, id, pin, group, _outlet));
        // Signs in with the same email and password; the returned idToken is later sent as the
        // bearer token.
        return (string)(await (await fixture.Client.PostAsJsonAsync("/auth/sign-in", user)).Content.ReadFromJsonAsync<JsonObject>())!["idToken"]!;
    }

    private async Task<(string Manager, string Cashier)> SeedAsync()
    {
        var database = fixture.Services.GetRequiredService<IMongoClient>().GetDatabase("sample");
        // Two outlets: _outlet in tenant T and _apiOutlet in the token's tenant.
        await database.GetCollection<BsonDocument>("Outlet").InsertManyAsync([
            Document(("Id", _outlet.ToString()), ("TenantId", _tenantId.ToString())), Document(("Id", _apiOutlet.ToString()), ("TenantId", SampleTokenTenant.ToString()))]);
        await database.GetCollection<BsonDocument>("PermissionGroup").InsertOneAsync(new BsonDocument
            { { "Id", _group.ToString() }, { "Name", "Managers" }, { "Permissions", new BsonArray { _permissionId.ToString() } }, { "Type", 0 }, { "TenantId", _tenantId.ToString() } });
        // The token's tenant user has no PIN but holds the Managers group, which the granted token
        // checks rely on.
        await database.GetCollection<BsonDocument>("TenantUser").InsertOneAsync(TenantUser(_apiTenantUser, SampleTokenTenant, _apiLogin, null, _group, _apiOutlet));
        await database.GetCollection<BsonDocument>("ApiToken").DeleteManyAsync(new BsonDocument("AccessToken", SampleAccessToken));
        await database.GetCollection<BsonDocument>("ApiToken").InsertOneAsync(new BsonDocument
        {
            { "Id", Guid.NewGuid().ToString() }, { "AccessToken", SampleAccessToken }, { "IsDisabled", false }, { "Name", "sample-integration" }, { "OutletId", BsonNull.Value },
            { "TenantId", SampleTokenTenant.ToString() }, { "IntegrationId", Guid.NewGuid().ToString() }, { "IntegrationType", 0 }, { "TenantUserId", _apiTenantUser.ToString() },
        });

        // The API token's tenant user is linked to a login of its own.
        await UserAsync(database, _apiLogin, "integration", null, null);
        // The manager gets the PIN and the group, and the cashier gets neither; both are tenant
        // users of T at _outlet.
        return (await UserAsync(database, _manager, "manager", _pin, _group), await UserAsync(database, Guid.NewGuid(), "cashier", null, null));
    }

    private async Task<HttpResponseMessage> CheckAsync(string query, (string Name, string Value) header)
    {
        // Every check asks about _permissionId; the query adds the tenant, the outlet or the PIN.
        var request = new HttpRequestMessage(HttpMethod.Get, $"/mongo/permissions?permissionId={_permissionId}&{query}");
        request.Headers.Add(header.Name, header.Value);
        return await fixture.Client.SendAsync(request);
    }

    private async Task<JsonObject> GrantedAsync(string query, (string Name, string Value) header)
    {
        var response = await CheckAsync(query, header);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return (await response.Content.ReadFromJsonAsync<JsonObject>())!;
    }

    [Fact]
    public async Task Permissions_AreGrantedByTenantOutletPinAndApiToken()
    {
        var (manager, cashier) = await SeedAsync();

        // Granted three ways: with the manager's bearer at the tenant, with it at the outlet, and
        // with the cashier's bearer plus the manager's PIN at the outlet, which resolves to the
        // manager's identity.
        Assert.Equal(_manager, (Guid)(await GrantedAsync($"tenantId={_tenantId}", ("Authorization", $"Bearer {manager}")))["identityUserId"]!);
        Assert.Equal(_outlet, (Guid)(await GrantedAsync($"outletId={_outlet}", ("Authorization", $"Bearer {manager}")))["outletId"]!);
        Assert.Equal(_manager, (Guid)(await GrantedAsync($"outletId={_outlet}&pin={_pin}", ("Authorization", $"Bearer {cashier}")))["identityUserId"]!);

        // Uses an Access-Token header instead of a bearer; the answer names the token's own login
        // and tenant user.
        var token = await GrantedAsync($"tenantId={SampleTokenTenant}", ("Access-Token", SampleAccessToken));
        Assert.Equal((_apiLogin, _apiTenantUser), ((Guid)token["identityUserId"]!, (Guid)token["tenantUserId"]!));
        Assert.Equal(_apiOutlet, (Guid)(await GrantedAsync($"tenantId={SampleTokenTenant}&outletId={_apiOutlet}", ("Access-Token", SampleAccessToken)))["outletId"]!);
    }

    [Fact]
    public async Task MissingPermission_IsABadRequestWithNoPermissionForAction()
    {
        var (_, cashier) = await SeedAsync();

        // The cashier is denied at the tenant, at the outlet, with a wrong PIN and at a foreign
        // tenant; each answer is 400 with NoPermissionForAction, not 401 or 403.
        foreach (var query in new[] { $"tenantId={_tenantId}", $"outletId={_outlet}", $"outletId={_outlet}&pin=0", $"tenantId={Guid.NewGuid()}" })
        {
            var response = await CheckAsync(query, ("Authorization", $"Bearer {cashier}"));
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.Equal(PermissionErrorCodes.NoPermissionForAction, (Guid)(await response.Content.ReadFromJsonAsync<JsonObject>())!["ErrorCode"]!);
        }

        // A valid token asked about a tenant other than its own is also refused with 400.
        var unknownTenant = await CheckAsync($"tenantId={Guid.NewGuid()}", ("Access-Token", SampleAccessToken));
        Assert.Equal(HttpStatusCode.BadRequest, unknownTenant.StatusCode);
    }
}
