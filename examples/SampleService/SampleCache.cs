/*
 * Joins the Redis cache in two ways: MediatR request caching, and a Castle interface proxy around
 * SampleItemRepository whose interceptors act on its CacheableMethod attributes. Endpoints call
 * the proxy. A call the cache cannot serve reaches the repository and then SampleItemStore, which
 * counts each read, so databaseReads shows whether the cache answered. Saving hands each change to
 * the IAfterSaveChangesEvent handlers. The key fetchers name the keys that a saved or archived
 * item invalidates. RequestsHandled counts only the MediatR requests that reach a handler.
 */
using System.Collections.Concurrent;
using Autofac;
using Castle.DynamicProxy;
using MediatR;
using SampleService.Cache;
using Weltetor.Wildcat.Shared.Cache.Attributes;
using Weltetor.Wildcat.Shared.Cache.Interceptors;
using Weltetor.Wildcat.Shared.Cache.Models;
using Weltetor.Wildcat.Shared.Cache.Services;
using Weltetor.Wildcat.Shared.Cache.Services.CacheDatabase;
using Weltetor.Wildcat.Shared.Cache.Services.Models;
using Weltetor.Wildcat.Shared.Cache.Services.ResponseCache;
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Databases.Redis;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Events.DatabaseEvents;
using Weltetor.Wildcat.Shared.Models;

/// <summary>
/// Joins the Redis cache: <see cref="RedisExtensions.AddRedisCache"/> with MediatR request caching, and a
/// small repository of the sample's own proxied by Castle with the library's cache interceptors.
/// </summary>
public static class SampleCache
{
    /// <summary>
    /// One static generator is shared, so Castle reuses its generated proxy type for every scope.
    /// </summary>
    private static readonly ProxyGenerator ProxyGenerator = new();

    public static void AddSampleCache(this WebApplicationBuilder builder)
    {
        builder.Services.AddMediatR(cfg => cfg.RegisterServicesFromAssemblyContaining<SampleItemCountRequest>());
        builder.Host.ConfigureContainer<ContainerBuilder>(container =>
        {
            // With MediatR request caching on, requests marked with RequestCache are answered from
            // Redis while their entry is valid.
            container.AddRedisCache(builder.Configuration, enableMediatRRequestCaching: true);

            // A single instance, so stored items and both counters last across requests and add up
            // over the process lifetime.
            container.RegisterType<SampleItemStore>().SingleInstance();
            // Also registered as itself, so the repository and every IContextChangeTracker
            // consumer in a scope share one tracker.
            container.RegisterType<SampleChangeTracker>().As<IContextChangeTracker>().AsSelf().InstancePerLifetimeScope();
            container.RegisterType<SampleItemRepository>().InstancePerLifetimeScope();
            // The proxy wraps the scope's own repository; the selector chooses among the four
            // interceptors for each method.
            container.Register(c => ProxyGenerator.CreateInterfaceProxyWithTarget<ISampleItemRepository>(
                    c.Resolve<SampleItemRepository>(),
                    new ProxyGenerationOptions { Selector = new InterceptorSelector() },
                    c.Resolve<EntityInterceptor>(), c.Resolve<CacheableDtoInterceptor>(),
                    c.Resolve<DictionaryInterceptor>(), c.Resolve<ListInterceptor>()))
                .As<ISampleItemRepository>()
                .InstancePerLifetimeScope();
        });
    }

    public static void UseSampleCache(this WebApplication app)
    {
        var cache = app.MapGroup("/cache");
        cache.MapPost("/items", async (SampleItemDto dto, ISampleItemRepository repository, CancellationToken ct) =>
            await repository.SaveAsync(new SampleItem(dto), ct));
        // The read count is a running total: for example, it is 1 after the first GET and still 1
        // after a second GET answered from the cache.
        cache.MapGet("/items/{id:guid}", async (Guid id, ISampleItemRepository repository, SampleItemStore store, CancellationToken ct) =>
            new { item = (await repository.GetAsync(id, false, ct))?.CreateDto(), databaseReads = store.Reads });
        cache.MapGet("/items/{id:guid}/dto", async (Guid id, ISampleItemRepository repository, SampleItemStore store, CancellationToken ct) =>
            new { item = await repository.GetDtoAsync(id, ct), databaseReads = store.Reads });
        cache.MapGet("/items", async ([Microsoft.AspNetCore.Mvc.FromQuery] Guid[] ids, ISampleItemRepository repository, SampleItemStore store, CancellationToken ct) =>
            new { items = await repository.GetManyAsync(ids.ToList(), ct), databaseReads = store.Reads });
        // "all" fails the guid constraint on /items/{id:guid}, so the two routes do not clash.
        cache.MapGet("/items/all", async (ISampleItemRepository repository, SampleItemStore store, CancellationToken ct) =>
            new { items = await repository.GetAllAsync(ct), databaseReads = store.Reads });
        // A category is not written to the store but is still tracked and passed to the after-save
        // handlers.
        cache.MapPost("/categories/{id:guid}", async (Guid id, ISampleItemRepository repository, CancellationToken ct) =>
            await repository.SaveAsync(new SampleCategory(id), ct));
        // The handled count rises only when the handler runs; a cached response leaves it
        // unchanged.
        cache.MapGet("/requests/count", async (string filter, IMediator mediator, SampleItemStore store) =>
            new { response = await mediator.Send(new SampleItemCountRequest(filter)), handled = store.RequestsHandled });
        cache.MapGet("/requests/name/{id:guid}", async (Guid id, IMediator mediator, SampleItemStore store) =>
            new { response = await mediator.Send(new SampleItemNameRequest(id)), handled = store.RequestsHandled });
        // Find does not count as a database read; an unknown id makes the null-forgiven result
        // throw.
        cache.MapPost("/archive/{id:guid}", async (Guid id, IMediator mediator, SampleItemStore store, CancellationToken ct) =>
            await mediator.Publish(new InvalidateCacheDomainEvent(typeof(SampleItem), [store.Find(id)!.CreateDto()]), ct));
        cache.MapGet("/keys", async (string pattern, ICacheDatabase cacheDatabase, CancellationToken ct) =>
            new { rootKey = cacheDatabase.RootKey, count = await cacheDatabase.GetCountByPatternAsync(pattern, ct) });
    }
}

namespace SampleService.Cache
{
    /// <summary>
    /// Cached entries for this DTO live for 300 seconds under the "SampleItems" master key.
    /// </summary>
    [DatabaseModelProperties(DatabaseType.Redis, CollectionName = "SampleItem", MasterKey = "SampleItems", TimeToLiveSeconds = 300)]
    public class SampleItemDto : Dto<SampleItemDto>, ICacheableDto, IMessageQueueDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; } = string.Empty;

        public override SampleItemDto CopyOf() => new() { Id = Id, Name = Name };

        /// <summary>
        /// Two DTOs are equal when both Id and Name match.
        /// </summary>
        protected override IEnumerable<object> GetEqualityComponents() => [Id, Name];
    }

    public class SampleItem : Entity, IDtoable<SampleItemDto>, ICacheableEntity
    {
        public SampleItem(SampleItemDto dto) : base(dto.Id) => Name = dto.Name;

        public string Name { get; set; }
        public string EntityCacheKey => Id.ToString();

        public IEnumerable<string> GetAttachedCacheKeys() => [];
        public SampleItemDto CreateDto() => new() { Id = Id, Name = Name };
    }

    /// <summary>An entity attached to the item cache: saving one renews the items' master key.</summary>
    public class SampleCategory(Guid id) : Entity(id);

    public record SampleEntityChange(IEntity Entity, ChangeType Type) : IEntityChange;

    /// <summary>The sample's database: items in memory, with a count of the reads that reached it.</summary>
    public class SampleItemStore
    {
        private readonly ConcurrentDictionary<Guid, SampleItemDto> _items = new();
        private int _reads;
        private int _requestsHandled;

        public int Reads => _reads;
        public int RequestsHandled => _requestsHandled;

        /// <summary>
        /// Builds a new entity from the stored DTO on each call and leaves the read count
        /// unchanged.
        /// </summary>
        public SampleItem? Find(Guid id) => _items.TryGetValue(id, out var dto) ? new SampleItem(dto) : null;
        /// <summary>
        /// Counts the read even when the id is missing.
        /// </summary>
        public SampleItem? Read(Guid id) { Interlocked.Increment(ref _reads); return Find(id); }
        /// <summary>
        /// Counts one read per call, however many items come back, sorted by name.
        /// </summary>
        public List<SampleItemDto> ReadAll() { Interlocked.Increment(ref _reads); return _items.Values.OrderBy(i => i.Name).ToList(); }
        /// <summary>
        /// Stores a DTO copy, so later edits to the entity are not seen until it is saved again; a
        /// second save with the same id overwrites the first.
        /// </summary>
        public void Save(SampleItem item) => _items[item.Id] = item.CreateDto();
        public void CountRequest() => Interlocked.Increment(ref _requestsHandled);
    }

    /// <summary>The sample's change tracker: entities read or saved in the current scope.</summary>
    public class SampleChangeTracker : IContextChangeTracker
    {
        private readonly ConcurrentDictionary<Guid, IEntity> _entities = new();

        public IEntity? Find(Guid id) => _entities.GetValueOrDefault(id);
        public void Add(object entity) => Track(entity);
        public void Remove(object entity) => _entities.TryRemove(((IEntity)entity).Id, out _);
        public void Update(object entity) => Track(entity);
        /// <summary>
        /// Reloading does nothing here.
        /// </summary>
        public Task ReloadAsync(object entity, CancellationToken cancellationToken) => Task.CompletedTask;
        /// <summary>
        /// Keyed by id, so the last entity tracked under an id replaces the one before it.
        /// </summary>
        public void Track(object entity) => _entities[((IEntity)entity).Id] = (IEntity)entity;
    }

    public interface ISampleItemRepository
    {
        Task<SampleItem?> GetAsync(Guid id, bool useLocal = false, CancellationToken cancellationToken = default);
        Task<SampleItemDto?> GetDtoAsync(Guid id, CancellationToken cancellationToken = default);
        Task<Dictionary<Guid, SampleItemDto>> GetManyAsync(List<Guid> ids, CancellationToken cancellationToken = default);
        Task<List<SampleItemDto>> GetAllAsync(CancellationToken cancellationToken = default);
        Task SaveAsync(IEntity entity, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// The repository behind the proxy; the cache attributes sit on its methods, where the interceptor
    /// selector reads them. Saving plays the unit of work's part: it hands the change to the
    /// <see cref="IAfterSaveChangesEvent"/> handlers.
    /// </summary>
    public class SampleItemRepository(SampleItemStore store, SampleChangeTracker changeTracker, IEnumerable<IAfterSaveChangesEvent> afterSaveHandlers)
        : ISampleItemRepository
    {
        /// <summary>
        /// The "item:" and "dto:" templates match the keys SampleItemKeyFetcher yields, such as
        /// item:{id}, so a save names the same entries.
        /// </summary>
        [CacheableMethod(false, "item:{0}", typeof(SampleItemDto), typeof(SampleItem), typeof(SampleItem), typeof(SampleCategory))]
        public Task<SampleItem?> GetAsync(Guid id, bool useLocal = false, CancellationToken cancellationToken = default) =>
            Task.FromResult(useLocal ? changeTracker.Find(id) as SampleItem : store.Read(id));

        [CacheableMethod(false, "dto:{0}", typeof(SampleItemDto), typeof(SampleItemDto), typeof(SampleItem))]
        public Task<SampleItemDto?> GetDtoAsync(Guid id, CancellationToken cancellationToken = default) =>
            Task.FromResult(store.Read(id)?.CreateDto());

        [CacheableMethod(false, "dto:{0}", typeof(SampleItemDto), typeof(Dictionary<Guid, SampleItemDto>), typeof(SampleItem))]
        public Task<Dictionary<Guid, SampleItemDto>> GetManyAsync(List<Guid> ids, CancellationToken cancellationToken = default) =>
            Task.FromResult(ids.Select(store.Read).OfType<SampleItem>().ToDictionary(i => i.Id, i => i.CreateDto()));

        [CacheableMethod(false, "all", typeof(List<SampleItemDto>), typeof(List<SampleItemDto>), typeof(SampleItem))]
        public Task<List<SampleItemDto>> GetAllAsync(CancellationToken cancellationToken = default) =>
            Task.FromResult(store.ReadAll());

        public async Task SaveAsync(IEntity entity, CancellationToken cancellationToken = default)
        {
            // Only items reach the store; every entity, a category included, is tracked and
            // reported as an Update.
            if (entity is SampleItem item)
            {
                store.Save(item);
            }

            changeTracker.Track(entity);
            IReadOnlyCollection<IEntityChange> changes = [new SampleEntityChange(entity, ChangeType.Update)];
            // The handlers run one at a time in ascending Order, each awaited before the next
            // starts.
            foreach (var handler in afterSaveHandlers.OrderBy(h => h.Order))
            {
                await handler.HandleAsync(changes, cancellationToken);
            }
        }
    }

    /// <summary>Cached per filter; every cached count is dropped when any item is saved.</summary>
    [RequestCache(60)]
    [AttachedCacheEntity(typeof(SampleItem))]
    public record SampleItemCountRequest(string Filter) : IRequest<SampleItemCountResponse>;

    public class SampleItemCountResponse : ICacheableResponse
    {
        public int Count { get; set; }
    }

    /// <summary>Cached under the item's id; dropped when that item is saved.</summary>
    [RequestCache(60)]
    [AttachedCacheKeyEntity(typeof(SampleItem))]
    public record SampleItemNameRequest(Guid Id) : IRequest<SampleItemNameResponse>, ICacheableKeyRequest
    {
        /// <summary>
        /// The item id string is the key part, so each id gets its own cached entry.
        /// </summary>
        public string CacheKey => Id.ToString();
    }

    public class SampleItemNameResponse : ICacheableResponse
    {
        public string? Name { get; set; }
    }

    public class SampleItemRequestHandler(SampleItemStore store) :
        IRequestHandler<SampleItemCountRequest, SampleItemCountResponse>,
        IRequestHandler<SampleItemNameRequest, SampleItemNameResponse>
    {
        public Task<SampleItemCountResponse> Handle(SampleItemCountRequest request, CancellationToken cancellationToken)
        {
            store.CountRequest();
            // Contains is case-sensitive, so "mug" does not match "Mug"; an empty filter matches
            // every item, and ReadAll also raises the read count.
            return Task.FromResult(new SampleItemCountResponse { Count = store.ReadAll().Count(i => i.Name.Contains(request.Filter)) });
        }

        public Task<SampleItemNameResponse> Handle(SampleItemNameRequest request, CancellationToken cancellationToken)
        {
            store.CountRequest();
            // Uses Find, so the read count stays unchanged; an unknown id gives a null Name.
            return Task.FromResult(new SampleItemNameResponse { Name = store.Find(request.Id)?.Name });
        }
    }

    /// <summary>Names the cache keys under which the repository's cached methods keep a saved item.</summary>
    public class SampleItemKeyFetcher : ICacheKeyFetcher
    {
        public IEnumerable<Type> GetEntityTypes() => [typeof(SampleItem)];

        public async IAsyncEnumerable<string> GetKeysForType(IEntity updatedEntity,
            [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            // Three keys per saved item: its item and dto entries, and the "all" list.
            yield return $"item:{updatedEntity.Id}";
            yield return $"dto:{updatedEntity.Id}";
            yield return "all";
        }
    }

    /// <summary>Names the item cache keys an archived item invalidates.</summary>
    public class SampleItemArchiveKeyFetcher : IArchiveCacheKeyFetcher
    {
        public IEnumerable<Type> GetArchiveTypes() => [typeof(SampleItem)];

        public async IAsyncEnumerable<string> GetKeysForType(IMessageQueueDto updatedDto,
            [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            // The cast throws for any DTO other than SampleItemDto; only the two per-id keys are
            // yielded.
            var id = ((SampleItemDto)updatedDto).Id;
            yield return $"item:{id}";
            yield return $"dto:{id}";
        }
    }
}
