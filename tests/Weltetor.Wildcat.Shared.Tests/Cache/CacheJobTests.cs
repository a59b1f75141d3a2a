/*
 * Exercises the cache layer of the sample service against local Redis through the shared factory.
 * It covers direct ICacheDatabase calls on each kind of key and the cyclic increment function. It
 * also covers the interceptors and request cache seen through the sample endpoints, invalidation
 * on item save, category save and archive, and the obsolete Castle interceptor wrapped around the
 * repository by hand. The endpoint tests judge caching by the databaseReads and handled counters
 * the sample returns: a cached answer leaves them unchanged, a miss raises them.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Castle.DynamicProxy;
using Microsoft.Extensions.DependencyInjection;
using SampleService.Cache;
using Weltetor.Wildcat.Shared.Cache.Interceptors;
using Weltetor.Wildcat.Shared.Cache.Services;
using Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;
using Weltetor.Wildcat.Shared.Databases.Redis;
using Weltetor.Wildcat.Shared.Models;
using Xunit;

namespace Weltetor.Wildcat.Shared.Tests.Cache;

/// <summary>
/// One test per job of the cache, through the sample service's registration against the local Redis.
/// </summary>
public class CacheJobTests(CacheSampleFactory factory) : IClassFixture<CacheSampleFactory>
{
    /// <summary>
    /// xUnit builds a new test class instance per test, so each test gets its own client over the
    /// one shared factory.
    /// </summary>
    private readonly HttpClient _client = factory.CreateClient();

    [Fact]
    public async Task RedisCacheDatabase_StoresEachKindOfValueUnderTheRootKey()
    {
        var db = factory.CacheDatabase();
        // Keys sit under a root ending in the factory's service name, which keeps them apart from
        // other runs and lets the factory delete them afterwards.
        Assert.EndsWith($":{factory.ServiceName}:", db.RootKey);

        Assert.True(await db.GetString("job1:string", TimeSpan.FromMinutes(1)).SetValueAsync("v", true, false));
        Assert.Equal("v", await db.GetString("job1:string").GetValueAsync());
        // The one-minute expiry passed to GetString is applied; some time may already have passed,
        // hence the lower bound of 50 seconds.
        Assert.InRange((await db.GetExpireTimeAsync("job1:string"))!.Value, TimeSpan.FromSeconds(50), TimeSpan.FromMinutes(1));

        await db.GetHashSet("job1:fields", TimeSpan.FromMinutes(1)).GetString("f").SetValueAsync("v", replaceIfExists: false);
        Assert.Equal("v", await db.GetHashSet("job1:fields").GetString("f").GetValueAsync());
        // An expiry given when opening the hash applies to the hash key as a whole.
        Assert.InRange((await db.GetExpireTimeAsync("job1:fields"))!.Value, TimeSpan.FromSeconds(50), TimeSpan.FromMinutes(1));

        await db.GetList("job1:list", null).PushAsync("a");
        // Popping the only element empties the list, and Redis removes an empty list key.
        Assert.Equal("a", await db.GetList("job1:list", null).PopAsync());

        var items = new[] { new SampleItemDto { Id = Guid.NewGuid(), Name = "x" }, new SampleItemDto { Id = Guid.NewGuid(), Name = "y" } };
        await db.GetHashSet("job1:hash").SetDtoListAsync("Items", items);
        // DTOs stored as a list under one field come back equal when read with version 1.0.
        Assert.Equal(items, await db.GetHashSet("job1:hash").GetDtoListAsync<SampleItemDto>("Items", new Version(1, 0)));
        Assert.Equal(CacheKeyTypes.HashSet, await db.GetCacheKeyTypeAsync("job1:hash", false));

        Assert.True(await db.GetSet("job1:set", null).AddAsync("m"));
        Assert.True(await db.GetSet("job1:set", null).ContainsAsync("m"));

        await db.SetDtosBatchAsync(new Dictionary<string, SampleItemDto> { ["job1:dto"] = items[0] }, TimeSpan.FromMinutes(1));
        Assert.Equal(items[0], await db.GetDtoAsync<SampleItemDto>("job1:dto", new Version(1, 0)));
        // Asked for version 2.0, the DTO stored above is not returned.
        Assert.Null(await db.GetDtoAsync<SampleItemDto>("job1:dto", new Version(2, 0)));

        // Five keys remain (string, fields, hash, set and dto) because the emptied list is gone;
        // both the count and the deletion see those five.
        Assert.Equal(5, await db.GetCountByPatternAsync("job1:*", CancellationToken.None));
        Assert.Equal(5, await db.DeleteByPattern("job1:*", false, CancellationToken.None));
    }

    [Fact]
    public async Task CyclicIncrement_WrapsFromTheUpperLimitToTheLowerOne_PerField()
    {
        // The Redis function that .ci/run and examples/start.sh load from src/Databases/Redis/cyclic_increment.lua.
        var numbers = factory.CacheDatabase().GetHashSet("receipt-numbers", TimeSpan.FromMinutes(1));

        var counted = new List<long>();
        // Field kassa-1 with step 1 between 1 and 3 counts 1, 2, 3 and wraps to 1, 2.
        for (var i = 0; i < 5; i++) counted.Add(await numbers.CyclicIncrementAsync("kassa-1", 1, 1, 3));
        Assert.Equal([1, 2, 3, 1, 2], counted);
        // A new field starts at the lower limit, so kassa-2 gives 10 and then 12 with step 2,
        // while kassa-1 keeps its own count and goes on from 2 to 3.
        Assert.Equal(10, await numbers.CyclicIncrementAsync("kassa-2", 2, 10, 13));
        Assert.Equal(12, await numbers.CyclicIncrementAsync("kassa-2", 2, 10, 13));
        Assert.Equal(3, await numbers.CyclicIncrementAsync("kassa-1", 1, 1, 3));
    }

    [Fact]
    public async Task Interceptors_AnswerRepeatReadsFromTheCache()
    {
        var id = await CreateItemAsync("interceptor");
        string[] reads = [$"/cache/items/{id}", $"/cache/items/{id}/dto", $"/cache/items?ids={id}", "/cache/items/all"];

        foreach (var url in reads)
        {
            var first = await GetAsync(url);
            var second = await GetAsync(url);
            // The second read must not reach the database, so the counter stays the same.
            Assert.Equal(first.GetProperty("databaseReads").GetInt32(), second.GetProperty("databaseReads").GetInt32());
            // List endpoints, those with a query string or ending in all, return items; the others
            // return item.
            Assert.Equal(first.GetProperty(url.Contains("?") || url.EndsWith("all") ? "items" : "item").ToString(),
                second.GetProperty(url.Contains("?") || url.EndsWith("all") ? "items" : "item").ToString());
        }
    }

    [Fact]
    public async Task RequestCache_AnswersAnEqualRequestWithoutTheHandler()
    {
        var first = await GetAsync("/cache/requests/count?filter=request-cache");
        var second = await GetAsync("/cache/requests/count?filter=request-cache");
        var other = await GetAsync("/cache/requests/count?filter=another");

        // The equal request is answered from the cache, so handled stays put; a different filter
        // reaches the handler and raises it.
        Assert.Equal(first.GetProperty("handled").GetInt32(), second.GetProperty("handled").GetInt32());
        Assert.True(other.GetProperty("handled").GetInt32() > second.GetProperty("handled").GetInt32());
    }

    [Fact]
    public async Task Invalidation_DropsWhatTheSavedOrArchivedEntityTouches()
    {
        var id = await CreateItemAsync("before");
        await GetAsync($"/cache/requests/name/{id}");
        await GetAsync($"/cache/items/{id}");

        // Saving the item drops the request cached under its key.
        await _client.PostAsJsonAsync("/cache/items", new { id, name = "after" });
        // The read after the save returns the new name, so the cached request was dropped.
        Assert.Equal("after", (await GetAsync($"/cache/requests/name/{id}")).GetProperty("response").GetProperty("name").GetString());

        // Saving an attached category renews the items' master key, so the item is read again.
        var reads = (await GetAsync($"/cache/items/{id}")).GetProperty("databaseReads").GetInt32();
        await _client.PostAsync($"/cache/categories/{Guid.NewGuid()}", null);
        var afterCategory = await GetAsync($"/cache/items/{id}");
        // Exactly one more database read shows the category save dropped the item's entry, and the
        // fresh read carries the saved name.
        Assert.Equal(reads + 1, afterCategory.GetProperty("databaseReads").GetInt32());
        Assert.Equal("after", afterCategory.GetProperty("item").GetProperty("name").GetString());

        // The archive event deletes the item's keys.
        await _client.PostAsync($"/cache/archive/{id}", null);
        // The archive drops the entry again, giving a second extra read.
        Assert.Equal(reads + 2, (await GetAsync($"/cache/items/{id}")).GetProperty("databaseReads").GetInt32());
    }

    [Fact]
    public async Task SavingAnItem_DropsItsOwnEntriesAndNoOtherItems()
    {
        var id = await CreateItemAsync("lingon");
        var other = await CreateItemAsync("other");
        await GetAsync($"/cache/items/{id}/dto");
        // reads is the counter's value once both items are cached.
        var reads = (await GetAsync($"/cache/items/{other}/dto")).GetProperty("databaseReads").GetInt32();

        await _client.PostAsJsonAsync("/cache/items", new { id, name = "lingon-renamed" });

        var renamed = await GetAsync($"/cache/items/{id}/dto");
        Assert.Equal("lingon-renamed", renamed.GetProperty("item").GetProperty("name").GetString());
        // The renamed item costs one read, and the other item still reports reads + 1, so its
        // cached entry survived the save.
        Assert.Equal(reads + 1, renamed.GetProperty("databaseReads").GetInt32());
        Assert.Equal(reads + 1, (await GetAsync($"/cache/items/{other}/dto")).GetProperty("databaseReads").GetInt32());
    }

    [Fact]
    public async Task ObsoleteCacheInterceptor_AnswersRepeatReadsFromTheCache()
    {
        var id = await CreateItemAsync("obsolete");
        using var scope = factory.Services.CreateScope();
        var services = scope.ServiceProvider;
        var store = services.GetRequiredService<SampleItemStore>();
#pragma warning disable CS0618 // the interceptor is marked obsolete
        var interceptor = new CacheInterceptor(services.GetRequiredService<ICacheDatabase>(), services.GetRequiredService<ICacheKeyService>(),
            services.GetRequiredService<IContextChangeTracker>(), Serilog.Core.Logger.None);
#pragma warning restore CS0618
        // A Castle proxy over the concrete repository, so each interface call passes through the
        // interceptor.
        var repository = new ProxyGenerator().CreateInterfaceProxyWithTarget<ISampleItemRepository>(services.GetRequiredService<SampleItemRepository>(), interceptor);

        foreach (var read in new Func<Task<object?>>[] { async () => await repository.GetAllAsync(), async () => await repository.GetDtoAsync(id) })
        {
            var first = JsonSerializer.Serialize(await read());
            // The store's count after the first call; the second call must return the same JSON
            // without raising it.
            var reads = store.Reads;
            Assert.Equal(first, JsonSerializer.Serialize(await read()));
            Assert.Equal(reads, store.Reads);
        }
    }

    /// <summary>
    /// Posts a new item with a random id and returns that id for the reads that follow.
    /// </summary>
    private async Task<Guid> CreateItemAsync(string name)
    {
        var id = Guid.NewGuid();
        (await _client.PostAsJsonAsync("/cache/items", new { id, name })).EnsureSuccessStatusCode();
        return id;
    }

    /// <summary>
    /// Reads the response body as a JsonElement without binding it to a type.
    /// </summary>
    private async Task<JsonElement> GetAsync(string url) => await _client.GetFromJsonAsync<JsonElement>(url);
}
