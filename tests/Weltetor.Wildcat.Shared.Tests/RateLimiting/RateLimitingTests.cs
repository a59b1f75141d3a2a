/*
 * Drives the sample service's pipeline through RateLimitSampleFactory against the local Redis.
 * Tests in one class share that class's factory and its namespace. They keep apart by using
 * different API token indexes, routes or client addresses. The override and fallback classes each
 * get their own factory, so their token use cannot spend buckets belonging to the main class.
 * Fallback gets one that points at an unreachable Redis.
 */
using System.Net;
using StackExchange.Redis;
using Weltetor.Wildcat.Shared.RateLimiting.Admission;
using Xunit;

namespace Weltetor.Wildcat.Shared.Tests.RateLimiting;

/// <summary>
/// The concurrency limiters and admission control through the sample service's pipeline, against the local Redis.
/// </summary>
public class RateLimitingTests(RateLimitSampleFactory factory) : IClassFixture<RateLimitSampleFactory>
{
    /// <summary>
    /// A client header naming the point-of-sale client, to be paired with a client-version header.
    /// </summary>
    private static readonly (string, string) OldPos = ("client", "weltetor go pos");

    [Fact]
    public async Task Concurrency_limiter_rejects_with_429_only_for_a_current_pos_client()
    {
        // This request holds the menu tree's single permit (MenuTreePermitLimit 1) for 1.5
        // seconds. The 300 ms wait lets it take the permit first.
        var held = factory.SendAsync("/rate-limit/menu-tree?delayMs=1500");
        await Task.Delay(300);

        async Task<int> Status(params (string, string)[] headers) => (await factory.SendAsync("/rate-limit/menu-tree", null, headers)).Response.StatusCode;

        // While the permit is held, a point-of-sale client at version 3.0.0 gets 429; an older
        // version or another client gets 423.
        Assert.Equal(429, await Status(("client", "weltetor go pos"), ("client-version", "3.0.0")));
        Assert.Equal(423, await Status(("client", "weltetor go pos"), ("client-version", "2.9")));
        Assert.Equal(423, await Status(("client", "other"), ("client-version", "9.0")));
        Assert.Equal(200, (await held).Response.StatusCode);
        // Once the held request has finished, a request without headers gets through again.
        Assert.Equal(200, await Status());
    }

    [Fact]
    public async Task Admission_rejects_past_the_burst_with_retry_after()
    {
        // Token 0 spends the public-loop burst of 3.
        for (var i = 0; i < 3; i++)
        {
            Assert.Equal(200, (await factory.SendAsIntegrationAsync(0)).Response.StatusCode);
        }

        var rejected = await factory.SendAsIntegrationAsync(0);
        Assert.Equal(429, rejected.Response.StatusCode);
        // One token at 0.05 a second is 20 seconds away.
        Assert.InRange(int.Parse(rejected.Response.Headers.RetryAfter!), 18, 20);
        Assert.Equal("application/problem+json", rejected.Response.ContentType);
        Assert.Contains("\"policy\":\"public-loop\"", await new StreamReader(rejected.Response.Body).ReadToEndAsync());

        // A point-of-sale client below the configured version is told it is locked.
        Assert.Equal(423, (await factory.SendAsIntegrationAsync(0, OldPos, ("client-version", "2.9"))).Response.StatusCode);
        // At version 3.1 the same client gets the ordinary rejection.
        Assert.Equal(429, (await factory.SendAsIntegrationAsync(0, OldPos, ("client-version", "3.1"))).Response.StatusCode);
    }

    [Fact]
    public async Task Shadow_policy_never_rejects_but_its_bucket_runs_dry()
    {
        // Client addresses are not trusted, so the anonymous buckets only observe.
        var address = IPAddress.Parse("203.0.113.21");

        // Five requests exceed the anonymous burst of 2, yet each gets 200.
        for (var i = 0; i < 5; i++)
        {
            Assert.Equal(200, (await factory.SendAsync("/rate-limit/orders", address)).Response.StatusCode);
        }

        // The bucket key is the policy, the hashed client address and the hashed route, joined by
        // colons.
        var bucket = factory.Key($"{AdmissionPolicies.AnonymousLoop}:{AdmissionHash.Of("address", "203.0.113.21")}:{AdmissionHash.Route("GET", "/rate-limit/orders")}");
        // Fewer than one token left shows the bucket was charged even though no request was
        // rejected.
        Assert.True((double)await factory.Redis().HashGetAsync(bucket, "tokens") < 1);
    }

    [Fact]
    public async Task Block_list_rejects_and_allow_list_admits_past_the_burst()
    {
        var redis = factory.Redis();
        // Token 1 is blocked and token 2 allowed, each entered by its hashed token id.
        await redis.SetAddAsync(factory.Key("blocked"), AdmissionHash.Of("integration", RateLimitSampleFactory.TokenId(1).ToString()));
        await redis.SetAddAsync(factory.Key("allowed"), AdmissionHash.Of("integration", RateLimitSampleFactory.TokenId(2).ToString()));

        var blocked = await factory.SendAsIntegrationAsync(1);
        Assert.Equal(429, blocked.Response.StatusCode);
        // The block list answers with a fixed 60-second Retry-After and names "blocked" as the
        // policy.
        Assert.Equal("60", blocked.Response.Headers.RetryAfter.ToString());
        Assert.Contains("\"policy\":\"blocked\"", await new StreamReader(blocked.Response.Body).ReadToEndAsync());

        // Five calls exceed the burst of 3, yet the allowed token is never rejected.
        for (var i = 0; i < 5; i++)
        {
            Assert.Equal(200, (await factory.SendAsIntegrationAsync(2)).Response.StatusCode);
        }
    }
}

/// <summary>An operator's override, written to Redis, in force once the refresher has read it.</summary>
public class RateLimitOverrideTests(RateLimitSampleFactory factory) : IClassFixture<RateLimitSampleFactory>
{
    [Fact]
    public async Task Override_in_redis_takes_effect_after_the_refresher_runs()
    {
        // The override is stored as JSON under the policy's name in the overrides hash.
        await factory.Redis().HashSetAsync(factory.Key("overrides"), "public-loop", "{\"burstCapacity\": 1}");
        // 2.5 seconds covers more than two 1-second refresh periods.
        await Task.Delay(2500);

        // Three in a burst without the override.
        Assert.Equal(200, (await factory.SendAsIntegrationAsync(3)).Response.StatusCode);
        Assert.Equal(429, (await factory.SendAsIntegrationAsync(3)).Response.StatusCode);

        // The "*" field turns enforcement off; the next call is then admitted, though the bucket
        // is already empty.
        await factory.Redis().HashSetAsync(factory.Key("overrides"), "*", "{\"enforce\": false}");
        await Task.Delay(2500);
        Assert.Equal(200, (await factory.SendAsIntegrationAsync(3)).Response.StatusCode);
    }
}

/// <summary>With Redis unreachable the limiter falls back to the instance's own buckets (FailureMode LocalFallback).</summary>
public class RateLimitFallbackTests(UnreachableRedisSampleFactory factory) : IClassFixture<UnreachableRedisSampleFactory>
{
    [Fact]
    public async Task Local_buckets_answer_when_redis_is_unreachable()
    {
        // With FallbackMultiplier 1, the local buckets are expected to keep the same burst of 3.
        for (var i = 0; i < 3; i++)
        {
            Assert.Equal(200, (await factory.SendAsIntegrationAsync(0)).Response.StatusCode);
        }

        var rejected = await factory.SendAsIntegrationAsync(0);
        Assert.Equal(429, rejected.Response.StatusCode);
        // The local refill rate is expected to match: 20 seconds for one token at 0.05 a second.
        Assert.InRange(int.Parse(rejected.Response.Headers.RetryAfter!), 18, 20);
    }
}
