/*
 * Hosts the sample service in-process with small admission limits and numbered API tokens, all
 * keyed under a random namespace. Tests send requests through SendAsync, or through
 * SendAsIntegrationAsync, which adds a configured token's Access-Token header. They read or write
 * the limiter's Redis keys through Key and Redis. On disposal the keys are deleted, but only when
 * the factory points at the reachable local Redis. Then the host is shut down.
 */
using System.Net;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using StackExchange.Redis;
using Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;
using Xunit;

namespace Weltetor.Wildcat.Shared.Tests.RateLimiting;

/// <summary>
/// The sample service with admission control under a namespace of its own and small limits: public-loop (an API
/// token's calls to one route) 3 in a burst, anon-loop 2, refilling one token every 20 seconds; overrides read every
/// second. Each test sends its own API token. The keys are deleted when the tests are done.
/// </summary>
public class RateLimitSampleFactory : SampleServiceFactory, IAsyncLifetime
{
    /// <summary>
    /// The number of API tokens written into configuration; valid indexes are 0 to 3.
    /// </summary>
    public const int Tokens = 4;

    /// <summary>
    /// Eight hex characters of a new GUID, so each factory instance writes its own keys.
    /// </summary>
    public string Namespace { get; } = "rl-tests-" + Guid.NewGuid().ToString("N")[..8];

    protected virtual string RedisAddress => "127.0.0.1:6379";

    /// <summary>
    /// The index is appended to the last group. For example, TokenId(3) is
    /// 00000000-0000-0000-0000-000000000103.
    /// </summary>
    public static Guid TokenId(int index) => new($"00000000-0000-0000-0000-00000000010{index}");

    public static string AccessToken(int index) => $"00000000-0000-0000-0000-00000000020{index}";

    protected override void ConfigureWebHost(IWebHostBuilder builder) =>
        builder.ConfigureAppConfiguration(config =>
        {
            var settings = new Dictionary<string, string?>
            {
                ["ServiceName"] = Namespace,
                ["CacheRedisConnection:Address"] = RedisAddress,
                ["RateLimiting:MenuTreePermitLimit"] = "1",
                ["AdmissionControl:Namespace"] = Namespace,
                ["AdmissionControl:OverrideRefreshSeconds"] = "1",
                ["AdmissionControl:FallbackMultiplier"] = "1",
                ["AdmissionControl:Policies:public-loop:TokensPerSecond"] = "0.05",
                ["AdmissionControl:Policies:public-loop:BurstCapacity"] = "3",
                ["AdmissionControl:Policies:anon-loop:TokensPerSecond"] = "0.05",
                ["AdmissionControl:Policies:anon-loop:BurstCapacity"] = "2",
            };

            // Configuration entries are numbered from 1, so token index 0 is ApiTokens:1. Each
            // token gets a random tenant.
            for (var index = 0; index < Tokens; index++)
            {
                var token = $"SampleAuthentication:ApiTokens:{index + 1}:";
                settings[token + "Id"] = TokenId(index).ToString();
                settings[token + "TenantId"] = Guid.NewGuid().ToString();
                settings[token + "Name"] = $"integration-{index}";
                settings[token + "AccessToken"] = AccessToken(index);
            }

            config.AddInMemoryCollection(settings);
        });

    /// <summary>
    /// For "/rate-limit/menu-tree?delayMs=1500", the path becomes "/rate-limit/menu-tree" and the
    /// query "?delayMs=1500". A null address leaves the request without a remote IP.
    /// </summary>
    public Task<HttpContext> SendAsync(string path, IPAddress? address = null, params (string Name, string Value)[] headers) =>
        Server.SendAsync(c =>
        {
            c.Request.Method = "GET";
            var query = path.IndexOf('?');
            c.Request.Path = query < 0 ? path : path[..query];
            c.Request.QueryString = query < 0 ? default : new QueryString(path[query..]);
            c.Connection.RemoteIpAddress = address;

            foreach (var (name, value) in headers)
            {
                c.Request.Headers[name] = value;
            }
        });

    public Task<HttpContext> SendAsIntegrationAsync(int token, params (string Name, string Value)[] headers) =>
        SendAsync("/rate-limit/integration", null, [("Access-Token", AccessToken(token)), .. headers]);

    /// <summary>A key under the limiter's namespace, as the store writes it.</summary>
    public RedisKey Key(string suffix) => CacheDatabase().RootKey + Namespace + ":rate-limit:v1:" + suffix;

    public IDatabase Redis() => _redis.Value.GetDatabase();

    private readonly Lazy<ConnectionMultiplexer> _redis = new(() => ConnectionMultiplexer.Connect("127.0.0.1:6379"));

    /// <summary>
    /// Each call creates a new scope to resolve the cache database.
    /// </summary>
    private ICacheDatabase CacheDatabase() => Services.CreateScope().ServiceProvider.GetRequiredService<ICacheDatabase>();

    public Task InitializeAsync() => Task.CompletedTask;

    async Task IAsyncLifetime.DisposeAsync()
    {
        // The unreachable subclass has nothing to clean, so deletion runs only against the local
        // Redis.
        if (RedisAddress == "127.0.0.1:6379")
        {
            await CacheDatabase().DeleteByPattern("*", false, CancellationToken.None);
        }

        await DisposeAsync();
    }
}

/// <summary>The same, with the cache's Redis at a local port where nothing listens.</summary>
public sealed class UnreachableRedisSampleFactory : RateLimitSampleFactory
{
    /// <summary>
    /// Nothing listens on this port, so every store call fails and the limiter must fall back.
    /// </summary>
    protected override string RedisAddress => "127.0.0.1:6399";
}
