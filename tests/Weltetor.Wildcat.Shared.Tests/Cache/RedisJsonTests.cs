/*
 * Runs JSON document operations through the sample host's ICacheDatabase, with its cache address
 * pointed at a RedisJSON proxy in front of the local Redis. xunit builds a new class instance for
 * each test, so unless the environment variable names a running proxy, each test starts its own
 * and points the host at its port. Each read of Cache resolves the database from a new scope.
 * Disposal deletes the keys through the cache with the pattern "*", then stops the proxy only if
 * this instance started it.
 */
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using RedisJsonProxy;
using StackExchange.Redis;
using Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;
using Xunit;

namespace Weltetor.Wildcat.Shared.Tests.Cache;

/// <summary>
/// JSON documents through the sample service's RedisCacheDatabase, with its Redis address at the RedisJSON proxy
/// in front of the local Redis: the one .ci/run starts (WILDCAT_TEST_REDISJSON), else one of the test's own.
/// </summary>
public sealed class RedisJsonTests : SampleServiceFactory, IAsyncLifetime
{
    /// <summary>
    /// Port 0 lets the operating system pick a free port; the chosen Port is read back in
    /// ConfigureWebHost.
    /// </summary>
    private readonly RedisJsonProxyServer? _proxy = Environment.GetEnvironmentVariable("WILDCAT_TEST_REDISJSON") is null
        ? new RedisJsonProxyServer(new IPEndPoint(IPAddress.Loopback, 0), new IPEndPoint(IPAddress.Loopback, 6379)).Start()
        : null;

    /// <summary>
    /// A random suffix gives this instance a service name of its own.
    /// </summary>
    private readonly string _serviceName = "json-tests-" + Guid.NewGuid().ToString("N")[..8];

    protected override void ConfigureWebHost(IWebHostBuilder builder) =>
        builder.ConfigureAppConfiguration(config => config.AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["ServiceName"] = _serviceName,
            ["CacheRedisConnection:Address"] = _proxy is null ? Environment.GetEnvironmentVariable("WILDCAT_TEST_REDISJSON") : $"127.0.0.1:{_proxy.Port}",
        }));

    private ICacheDatabase Cache => Services.CreateScope().ServiceProvider.GetRequiredService<ICacheDatabase>();

    public Task InitializeAsync() => Task.CompletedTask;

    async Task IAsyncLifetime.DisposeAsync()
    {
        // xunit disposes this class (and so the sample) after this.
        await Cache.DeleteByPattern("*", false, CancellationToken.None);
        if (_proxy is not null) await _proxy.DisposeAsync();
    }

    [Fact]
    public async Task A_json_document_is_set_read_and_changed_by_path()
    {
        // Five-minute expiry, which is why GetExpireTimeAsync below is not null.
        var json = Cache.GetJson("order", TimeSpan.FromMinutes(5));

        Assert.True(await json.SetAsync(JsonNode.Parse("{\"id\":7,\"note\":\"ab\",\"items\":[2,3],\"customer\":{\"name\":\"Eva\"}}"), fireAndForget: false));
        Assert.Equal("Eva", (await json.GetFieldAsync("customer.name"))!.GetValue<string>());
        Assert.Equal(JsonValueKind.Array, await json.GetFieldTypeAsync("items"));
        // 7 plus 2 gives 9, and the new value is returned.
        Assert.Equal(9, await json.IncrementFieldAsync("id", 2));
        // Returns the new length: "ab" plus "cd" is 4 characters.
        Assert.Equal(4, await json.AppendStringFieldAsync("note", "cd", fireAndForget: false));
        Assert.True(await json.AppendArrayValueAsync(JsonValue.Create(4), "items", fireAndForget: false));
        // Appending 4 and prepending 1 to [2,3] gives [1,2,3,4].
        Assert.True(await json.PrependArrayValueAsync(JsonValue.Create(1), "items", fireAndForget: false));
        Assert.True(await json.SetFieldAsync("customer.vip", JsonValue.Create(true), fireAndForget: false));
        // Top-level keys in insertion order; vip was added inside customer, so it is not among
        // them.
        Assert.Equal(new[] { "id", "note", "items", "customer" }, await json.GetObjectKeysAsync().ToListAsync());
        Assert.Equal(new[] { 1, 2, 3, 4 }, (await json.GetArrayElementsAsync("items").ToListAsync()).Select(n => n.GetValue<int>()));
        Assert.Equal(4, await json.GetStringFieldLengthAsync("note"));
        // Index 2 of [1,2,3,4] is 3.
        Assert.Equal(3, (await json.GetArrayValueAsync(2, "items"))!.GetValue<int>());
        Assert.NotNull(await json.GetExpireTimeAsync());
        Assert.Equal("{\"id\":9,\"note\":\"abcd\",\"items\":[1,2,3,4],\"customer\":{\"name\":\"Eva\",\"vip\":true}}",
            (await json.GetAsync())!.ToJsonString());

        await json.DeleteAsync(fireAndForget: false);
        Assert.False(await json.ExistsAsync());
    }

    [Fact]
    public async Task Nx_missing_paths_and_array_bounds_answer_as_redisjson_does()
    {
        // A null expiry sets the document without a time to live.
        var json = Cache.GetJson("rules", null);
        Assert.True(await json.SetAsync(JsonNode.Parse("{\"a\":1,\"list\":[]}"), fireAndForget: false));

        // replaceIfExists false sets only when the target is absent, so the existing document and
        // field a are left and false comes back, while b is new and is set.
        Assert.False(await json.SetAsync(JsonNode.Parse("{}"), replaceIfExists: false, fireAndForget: false));
        Assert.False(await json.SetFieldAsync("a", JsonValue.Create(2), replaceIfExists: false, fireAndForget: false));
        Assert.True(await json.SetFieldAsync("b", JsonValue.Create(2), replaceIfExists: false, fireAndForget: false));
        Assert.Null(await json.GetFieldAsync("missing"));
        // A path below a missing field reads as Undefined rather than failing.
        Assert.Equal(JsonValueKind.Undefined, await json.GetFieldTypeAsync("missing.deeper"));
        Assert.Null(await json.GetArrayValueAsync(5, "list"));
        // a holds a number, not an array, so the append reports false.
        Assert.False(await json.AppendArrayValueAsync(JsonValue.Create(1), "a", fireAndForget: false));
        // Incrementing a missing field answers 0 instead of throwing.
        Assert.Equal(0, await json.IncrementFieldAsync("missing"));
        // Setting a field on a document that does not exist surfaces as a RedisServerException.
        await Assert.ThrowsAsync<RedisServerException>(() => Cache.GetJson("absent", null).SetFieldAsync("x", JsonValue.Create(1), fireAndForget: false));
    }
}
