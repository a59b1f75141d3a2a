/*
 * Builds three read-only lookup tables once, in the constructor, by reflecting over every method
 * that carries a CacheableMethodAttribute. CacheMatrix maps a primary entity type to the cached
 * types that depend on it. MasterCacheMatrix maps an attached entity type to the primary entity
 * types whose cached types have a Redis master key. KeyFetcherMatrix maps entity types to
 * registered key fetchers. Order matters: PopulateMasterCacheMatrix reads CacheMatrix, so
 * PopulateCacheMatrix must run first. The dictionaries are read-only, but the HashSets inside them
 * can still be changed.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Reflection;
using Weltetor.Wildcat.Shared.Attributes.Cache;
using Weltetor.Wildcat.Shared.Cache;
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Extensions;
using Serilog;

namespace Weltetor.Wildcat.Shared.Services.Cache;

public class CacheMatrixService : ICacheMatrixService
{
    private readonly ILogger _logger;

    public CacheMatrixService(IEnumerable<ICacheKeyFetcher> cacheKeyFetchers, ILogger logger)
    {
        _logger = logger;
        
        _logger.Information("Starting to initiate cache matrix service.");
        Stopwatch stopwatch = Stopwatch.StartNew();
        
        // Only public methods are scanned, from assemblies already loaded when the service is
        // constructed. Assemblies loaded later are never included.
        MethodInfo[] cacheableMethods = AppDomain.CurrentDomain.GetAssemblies()
            .SelectMany(a => a.GetTypes())
            .SelectMany(t => t.GetMethods())
            .Where(t => t.GetCacheableMethodAttribute() != null)
            .ToArray();

        PopulateCacheMatrix(cacheableMethods);
        PopulateMasterCacheMatrix(cacheableMethods);
        PopulateKeyFetcherMatrix(cacheKeyFetchers);

        stopwatch.Stop();
        _logger.Information("Finished initiating cache matrix service in {ElapsedMilliseconds}ms.", stopwatch.ElapsedMilliseconds);
    }

    /// <summary>
    /// Each property starts as null! and is assigned once during construction.
    /// </summary>
    public IReadOnlyDictionary<Type, HashSet<Type>> MasterCacheMatrix { get; private set; } = null!;

    public IReadOnlyDictionary<Type, HashSet<Type>> CacheMatrix { get; private set; } = null!;
    
    public IReadOnlyDictionary<Type, ICacheKeyFetcher[]> KeyFetcherMatrix { get; private set; } = null!;

    private void PopulateCacheMatrix(MethodInfo[] cacheableMethods)
    {
        _logger.Information("Starting to populate cache matrix.");
        Stopwatch stopwatch = Stopwatch.StartNew();
        
        Dictionary<Type, HashSet<Type>> cacheMatrix = new Dictionary<Type, HashSet<Type>>();

        foreach (MethodInfo method in cacheableMethods)
        {
            CacheableMethodAttribute? attribute = method.GetCacheableMethodAttribute();
            
            if (attribute == null) 
                continue;

            // A List<X> cached type is reduced to X, so a method caching List<X> and one caching X
            // share one entry. Other generic types are kept as they are.
            Type actualCachedType = attribute.CachedType.IsGenericType && attribute.CachedType.GetGenericTypeDefinition() == typeof(List<>)
                ? attribute.CachedType.GenericTypeArguments[0]
                : attribute.CachedType;
            
            // Entries are grouped by primary entity, and the HashSet drops duplicates. For
            // example, method A (primary P, caches X) and method B (primary P, caches List<Y>)
            // give P -> {X, Y}.
            if (cacheMatrix.TryGetValue(attribute.PrimaryEntityType, out HashSet<Type>? attachedEntities))
            {
                attachedEntities.Add(actualCachedType);
            }
            else
            {
                cacheMatrix.Add(attribute.PrimaryEntityType, [actualCachedType]);
            }
        }

        CacheMatrix = new ReadOnlyDictionary<Type, HashSet<Type>>(cacheMatrix);
        
        stopwatch.Stop();
        _logger.Information("Finished populating cache matrix in {ElapsedMilliseconds}ms.", stopwatch.ElapsedMilliseconds);
    }

    private void PopulateMasterCacheMatrix(MethodInfo[] cacheableMethods)
    {
        _logger.Information("Starting to populate master cache matrix.");
        Stopwatch stopwatch = Stopwatch.StartNew();
        
        Dictionary<Type, HashSet<Type>> masterCacheMatrix = new Dictionary<Type, HashSet<Type>>();

        foreach (MethodInfo method in cacheableMethods)
        {
            CacheableMethodAttribute? attribute = method.GetCacheableMethodAttribute();
            
            if (attribute == null)
                continue;

            // Every cached type registered under the primary entity is checked, not only this
            // method's own. For example, a method with primary P and attached A, where CacheMatrix
            // has P -> {X, Y} and only Y has a Redis master key, yields A -> {P}.
            foreach (Type attachedEntityType in attribute.AttachedEntityTypes)
            {
                if (!CacheMatrix.TryGetValue(attribute.PrimaryEntityType, out HashSet<Type>? cachedTypes)) 
                    continue;
                
                foreach (Type cachedType in cachedTypes)
                {
                    if (string.IsNullOrEmpty(cachedType.GetDatabaseAttributeByType(DatabaseType.Redis)?.MasterKey)) 
                        continue;
                    
                    // The same primary type may be added once for each qualifying cached type, and
                    // the HashSet keeps it only once.
                    if (masterCacheMatrix.TryGetValue(attachedEntityType, out HashSet<Type>? attachedEntities))
                    {
                        attachedEntities.Add(attribute.PrimaryEntityType);
                    }
                    else
                    {
                        masterCacheMatrix.Add(attachedEntityType, [attribute.PrimaryEntityType]);
                    }
                }
            }
        }

        MasterCacheMatrix = new ReadOnlyDictionary<Type, HashSet<Type>>(masterCacheMatrix);
        
        stopwatch.Stop();
        _logger.Information("Finished populating master cache matrix in {ElapsedMilliseconds}ms.", stopwatch.ElapsedMilliseconds);
    }

    private void PopulateKeyFetcherMatrix(IEnumerable<ICacheKeyFetcher> cacheKeyFetchers)
    {
        _logger.Information("Starting to populate key fetcher matrix.");
        Stopwatch stopwatch = Stopwatch.StartNew();
        
        Dictionary<Type, ICacheKeyFetcher[]> keyFetcherMatrix = new Dictionary<Type, ICacheKeyFetcher[]>();

        foreach (ICacheKeyFetcher cacheKeyFetcher in cacheKeyFetchers)
        {
            // The union keeps earlier fetchers first, so the array follows registration order. A
            // fetcher that lists the same entity type twice is stored once, and the array is
            // rebuilt on each addition.
            foreach (Type type in cacheKeyFetcher.GetEntityTypes().ToList())
            {
                if (keyFetcherMatrix.TryGetValue(type, out ICacheKeyFetcher[]? fetchers))
                {
                    fetchers = fetchers.Union([cacheKeyFetcher]).ToArray();
                    keyFetcherMatrix[type] = fetchers;
                }
                else
                {
                    keyFetcherMatrix.Add(type, [cacheKeyFetcher]);
                }
            }
        }

        // This method reads the stopwatch's elapsed time without stopping it.
        KeyFetcherMatrix = new ReadOnlyDictionary<Type, ICacheKeyFetcher[]>(keyFetcherMatrix);
        
        _logger.Information("Finished populating key fetcher matrix in {ElapsedMilliseconds}ms.", stopwatch.ElapsedMilliseconds);
    }
}
