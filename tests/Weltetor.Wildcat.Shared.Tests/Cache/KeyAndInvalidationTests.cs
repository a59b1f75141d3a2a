/*
 * Checks the cache-key service and the after-save invalidation handlers on the sample host, using
 * the shared CacheSampleFactory and its Redis database. The two private DTOs carry
 * DatabaseModelProperties, so key building sees a collection name and, for one of them, a master
 * key whose GUID is stored in the master-keys hash. The invalidation tests write request-cache
 * entries directly, run a handler resolved from a fresh scope, and then check which of those keys
 * remain.
 */
using Microsoft.Extensions.DependencyInjection;
using SampleService.Cache;
using Weltetor.Wildcat.Shared.Cache.Handlers.DatabaseEventHandlers.EntityCache;
using Weltetor.Wildcat.Shared.Cache.Handlers.DatabaseEventHandlers.RequestCache;
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Databases.Redis.Services;
using Weltetor.Wildcat.Shared.Events.DatabaseEvents;
using Xunit;

namespace Weltetor.Wildcat.Shared.Tests.Cache;

public class KeyAndInvalidationTests(CacheSampleFactory factory) : IClassFixture<CacheSampleFactory>
{
    [DatabaseModelProperties(DatabaseType.Redis, CollectionName = "Plain")]
    private class PlainDto;

    /// <summary>
    /// MasterKey names an entry in the master-keys hash; the GUID stored there becomes part of
    /// every key of this type.
    /// </summary>
    [DatabaseModelProperties(DatabaseType.Redis, CollectionName = "Mastered", MasterKey = "KeyTestsMaster")]
    private class MasteredDto;

    [Fact]
    public async Task Keys_AreFormattedFromSanitizedArguments_UnderCollectionAndMasterKeyPrefixes()
    {
        var keys = new RedisCacheKeyService(factory.CacheDatabase());
        // The expected key shows the rules: spaces and colons become underscores, a run of spaces
        // becomes one, null becomes the text null and an int array is joined with hyphens, so "a
        // b:c" gives a_b_c and "x  y" gives x_y.
        object?[] arguments = ["a b:c", null, new[] { 1, 2 }, "x  y"];

        // typeof(object) has no attribute, so no collection prefix is added.
        Assert.Equal("k:a_b_c:null:1-2:x_y", await keys.GenerateKeyAsync("k:{0}:{1}:{2}:{3}", arguments!, typeof(object), default));
        Assert.Equal("Plain:k", await keys.GenerateKeyAsync("k", typeof(PlainDto), default));
        // A type without a master key passes through the prefix step unchanged.
        Assert.Equal("k", await keys.PrefixMasterCacheKeyAsync("k", typeof(PlainDto), default));

        var mastered = await keys.GenerateKeyAsync("k", typeof(MasteredDto), default);
        // The GUID is read back from the hash to build the expected key, and a second service
        // instance giving the same key shows it comes from Redis.
        var guid = await factory.CacheDatabase().GetHashSet(Weltetor.Wildcat.Shared.Cache.Constants.MasterCacheKeysKey).GetValueAsync("KeyTestsMaster");
        Assert.Equal($"Mastered:MK:{guid}:k", mastered);
        Assert.Equal(mastered, await new RedisCacheKeyService(factory.CacheDatabase()).GenerateKeyAsync("k", typeof(MasteredDto), default));

        // Replacing the stored GUID changes the key a new service builds, so keys built before it
        // no longer match.
        await factory.CacheDatabase().GetHashSet(Weltetor.Wildcat.Shared.Cache.Constants.MasterCacheKeysKey).GetString("KeyTestsMaster").GenerateGuidAsync(replaceIfExists: true);
        Assert.NotEqual(mastered, await new RedisCacheKeyService(factory.CacheDatabase()).GenerateKeyAsync("k", typeof(MasteredDto), default));

        var ids = new List<int> { 7, 8 };
        // One key per id, returned as pairs; sorting on the pair key makes the check independent
        // of their order.
        var perId = await keys.GenerateKeysAsync<int>("id:{0}", [ids], typeof(PlainDto), default);
        Assert.Equal(["Plain:id:7", "Plain:id:8"], perId.OrderBy(p => p.Key).Select(p => p.Value));
    }

    [Fact]
    public void AfterSaveHandlers_AreHandedOutAsAfterSaveEvents()
    {
        using var scope = factory.Services.CreateScope();
        var handlers = scope.ServiceProvider.GetServices<IAfterSaveChangesEvent>().Select(h => h.GetType()).ToList();

        Assert.Contains(typeof(AfterSaveMasterCacheEventHandler), handlers);
        Assert.Contains(typeof(EntityKeyRequestCacheInvalidateEventHandler), handlers);
        Assert.Contains(typeof(AttachedEntityRequestCacheInvalidateEventHandler), handlers);
    }

    [Fact]
    public async Task AttachedEntityChange_DropsEveryCachedRequestOfItsRequestTypes_AndNoOther()
    {
        var db = factory.CacheDatabase();
        // The third key extends the type name itself rather than following it with a colon, so it
        // must survive a change to that request type.
        var prefix = $"RequestCache:Request:{typeof(SampleItemCountRequest).FullName}";
        string[] cached = [$"{prefix}:one", $"{prefix}:two", $"{prefix}Other:three"];
        foreach (var key in cached)
        {
            await db.GetString(key, TimeSpan.FromMinutes(1)).SetValueAsync("{}", true, false);
        }

        using var scope = factory.Services.CreateScope();
        var handler = scope.ServiceProvider.GetRequiredService<AttachedEntityRequestCacheInvalidateEventHandler>();
        // A category change touches neither cached request type, so all three seeded keys are
        // still counted.
        await handler.HandleAsync([new SampleEntityChange(new SampleCategory(Guid.NewGuid()), ChangeType.Update)], default);
        Assert.Equal(3, await db.GetCountByPatternAsync("RequestCache:Request:*", default));

        // An item change drops both keys of SampleItemCountRequest and keeps the one whose type
        // name only begins the same way.
        await handler.HandleAsync([new SampleEntityChange(new SampleItem(new SampleItemDto { Id = Guid.NewGuid() }), ChangeType.Update)], default);
        Assert.False(await db.IsExistAsync(cached[0], false));
        Assert.False(await db.IsExistAsync(cached[1], false));
        Assert.True(await db.IsExistAsync(cached[2], false));
    }

    [Fact]
    public async Task EntityKeyChange_DropsOnlyTheRequestCachedUnderThatEntitysKey()
    {
        var db = factory.CacheDatabase();
        var saved = new SampleItem(new SampleItemDto { Id = Guid.NewGuid() });
        var prefix = $"RequestCache:Key:{typeof(SampleItemNameRequest).FullName}";
        // One key under the saved item's id and one under an unrelated id; only the first should
        // go.
        string[] cached = [$"{prefix}:{saved.Id}", $"{prefix}:{Guid.NewGuid()}"];
        foreach (var key in cached)
        {
            await db.GetString(key, TimeSpan.FromMinutes(1)).SetValueAsync("{}", true, false);
        }

        using var scope = factory.Services.CreateScope();
        await scope.ServiceProvider.GetRequiredService<EntityKeyRequestCacheInvalidateEventHandler>()
            .HandleAsync([new SampleEntityChange(saved, ChangeType.Update)], default);

        Assert.False(await db.IsExistAsync(cached[0], false));
        Assert.True(await db.IsExistAsync(cached[1], false));
    }
}
