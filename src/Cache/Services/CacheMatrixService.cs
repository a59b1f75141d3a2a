/*
 * Builds four read-only lookup tables that the cache layer uses to find what depends on a changed
 * entity type. The constructor builds them once and never rebuilds them. It reflects over the
 * public methods of every type in the loaded assemblies and keeps those carrying the
 * cacheable-method attribute. From these, it maps each primary or attached entity type to the
 * cached types derived from it. The master matrix is computed from the cache matrix, so
 * PopulateCacheMatrix must run before PopulateMasterCacheMatrix. The two fetcher matrices group
 * the injected key fetchers by each entity or archive type they report.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Reflection;
using Weltetor.Wildcat.Shared.Cache.Attributes;
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Extensions;
using Serilog;

namespace Weltetor.Wildcat.Shared.Cache.Services;

public class CacheMatrixService : ICacheMatrixService
{
    private readonly ILogger _logger;

    /// <summary>
    /// The whole scan runs synchronously in the constructor. Its duration is logged, since it walks
    /// every method of every loaded type.
    /// </summary>
    public CacheMatrixService(IEnumerable<ICacheKeyFetcher> cacheKeyFetchers, IEnumerable<IArchiveCacheKeyFetcher> archiveCacheKeyFetchers, ILogger logger)
    {
        _logger = logger;
        _logger.Information("Starting to initiate cache matrix service.");
        var stopwatch = Stopwatch.StartNew();

        var cacheableMethods =
            AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a =>
                {
                    // Assemblies whose types cannot load are skipped. GetMethods also returns
                    // inherited public methods, so a base method can appear once per derived type;
                    // the sets below absorb such repeats.
                    try { return a.GetTypes(); }
                    catch (ReflectionTypeLoadException) { return []; }
                })
                .SelectMany(t =>
                {
                    try { return t.GetMethods(); }
                    catch { return []; }
                })
                .Where(t => t.GetCacheableMethodAttribute() != null).ToArray();
        
        PopulateCacheMatrix(cacheableMethods);
        PopulateMasterCacheMatrix(cacheableMethods);
        PopulateKeyFetcherMatrix(cacheKeyFetchers);
        PopulateArchiveKeyFetcherMatrix(archiveCacheKeyFetchers);
        
        stopwatch.Stop();
        _logger.Information("Finished initiating cache matrix service in {ElapsedMilliseconds}ms.", stopwatch.ElapsedMilliseconds);
    }
    
    /// <summary>
    /// Maps an attached entity type to the primary entity types that have at least one cached type
    /// with a Redis master key.
    /// </summary>
    public IReadOnlyDictionary<Type, HashSet<Type>> MasterCacheMatrix { get; private set; }
    /// <summary>
    /// Maps each entity type, primary or attached, to the cached types built from methods that
    /// depend on it.
    /// </summary>
    public IReadOnlyDictionary<Type, HashSet<Type>> CacheMatrix { get; private set; }
    public IReadOnlyDictionary<Type, ICacheKeyFetcher[]> KeyFetcherMatrix { get; private set; }
    public IReadOnlyDictionary<Type, IArchiveCacheKeyFetcher[]> ArchiveKeyFetcherMatrix { get; private set; }

    private void PopulateCacheMatrix(MethodInfo[] cacheableMethods)
    {
        _logger.Information("Starting to populate cache matrix.");
        var stopwatch = Stopwatch.StartNew();
        
        var dictionary = new Dictionary<Type, HashSet<Type>>();
        foreach (var methodInfo in cacheableMethods)
        {
            var cacheableMethodAttribute = methodInfo.GetCacheableMethodAttribute();
            if (cacheableMethodAttribute is null)
            {
                continue;
            }

            // A cached type of List<T> or IReadOnlyList<T> is reduced to T, so
            // IReadOnlyList<Order> is recorded as Order. Other collection types, such as
            // IEnumerable<T>, are kept as they are.
            var cachedType = cacheableMethodAttribute.CachedType.IsGenericType &&
                             (cacheableMethodAttribute.CachedType.GetGenericTypeDefinition() == typeof(List<>) ||
                              cacheableMethodAttribute.CachedType.GetGenericTypeDefinition() == typeof(IReadOnlyList<>))
                ? cacheableMethodAttribute.CachedType.GenericTypeArguments[0]
                : cacheableMethodAttribute.CachedType;
            
            // The primary entity and every attached entity map to the same cached type. Pairs that
            // repeat across methods collapse in the set.
            if (dictionary.TryGetValue(cacheableMethodAttribute.PrimaryEntityType, out var primaryTypeHashSet))
            {
                primaryTypeHashSet.Add(cachedType);
            }
            else
            {
                dictionary.Add(cacheableMethodAttribute.PrimaryEntityType, [cachedType]);
            }
            
            foreach (var attachedEntityType in cacheableMethodAttribute.AttachedEntityTypes)
            {
                if (dictionary.TryGetValue(attachedEntityType, out var attachedTypeHashSet))
                {
                    attachedTypeHashSet.Add(cachedType);
                }
                else
                {
                    dictionary.Add(attachedEntityType, [cachedType]);
                }
            }
        }
        
        // Only the key set is read-only; the values are the same HashSet instances built above.
        CacheMatrix = new ReadOnlyDictionary<Type, HashSet<Type>>(dictionary);
        stopwatch.Stop();
        _logger.Information("Finished populating cache matrix in {ElapsedMilliseconds}ms.", stopwatch.ElapsedMilliseconds);
    }

    private void PopulateMasterCacheMatrix(MethodInfo[] cacheableMethods)
    {
        _logger.Information("Starting to populate master cache matrix.");
        var stopwatch = Stopwatch.StartNew();
        var dictionary = new Dictionary<Type, HashSet<Type>>();
        foreach (var methodInfo in cacheableMethods)
        {
            var cacheableMethodAttribute = methodInfo.GetCacheableMethodAttribute();
            if (cacheableMethodAttribute is null)
            {
                continue;
            }
            
            // Master cache can only cover the types that are directly attached to the main object cache.
            foreach (var attachedEntityType in cacheableMethodAttribute.AttachedEntityTypes)
            {
                // Each cached type recorded under the primary entity is checked, across all
                // methods and not only this one. For example, with primary Order and attached
                // Customer, Customer maps to Order if any type cached under Order has a MasterKey.
                // Methods with no attached entities add nothing.
                if (CacheMatrix.TryGetValue(cacheableMethodAttribute.PrimaryEntityType, out var cachedTypes))
                {
                    foreach (var cachedType in cachedTypes)
                    {
                        // A cached type without a Redis database attribute, or with an empty
                        // MasterKey, never creates an entry.
                        if (string.IsNullOrEmpty(cachedType.GetDatabaseAttributeByType(DatabaseType.Redis)?.MasterKey))
                        {
                            continue;
                        }
                        
                        if (dictionary.TryGetValue(attachedEntityType, out var typeHashSet))
                        {
                            typeHashSet.Add(cacheableMethodAttribute.PrimaryEntityType);
                        }
                        else
                        {
                            dictionary.Add(attachedEntityType, [cacheableMethodAttribute.PrimaryEntityType]);
                        }
                    }
                }
            }
        }
        
        MasterCacheMatrix = new ReadOnlyDictionary<Type, HashSet<Type>>(dictionary);
        stopwatch.Stop();
        _logger.Information("Finished populating master cache matrix in {ElapsedMilliseconds}ms.", stopwatch.ElapsedMilliseconds);
    }

    /// <summary>
    /// Builds a per-type array of fetchers. Union drops a fetcher already present under default
    /// equality, and the array is replaced rather than grown in place. For example, fetchers F1 and
    /// F2 both reporting Order yield Order → [F1, F2].
    /// </summary>
    private void PopulateKeyFetcherMatrix(IEnumerable<ICacheKeyFetcher> cacheKeyFetchers)
    {
        _logger.Information("Starting to populate key fetcher matrix.");
        var stopwatch = Stopwatch.StartNew();

        var dictionary = new Dictionary<Type, ICacheKeyFetcher[]>();
        
        foreach (var cacheKeyFetcher in cacheKeyFetchers)
        {
            cacheKeyFetcher.GetEntityTypes().ToList().ForEach(type =>
            {
                if (dictionary.TryGetValue(type, out var hashSet))
                {
                    hashSet = hashSet.Union([cacheKeyFetcher]).ToArray();
                    dictionary[type] = hashSet;
                }
                else
                {
                    dictionary.Add(type, [cacheKeyFetcher]);
                }
            });
        }
        
        KeyFetcherMatrix = new ReadOnlyDictionary<Type, ICacheKeyFetcher[]>(dictionary);
        _logger.Information("Finished populating key fetcher matrix in {ElapsedMilliseconds}ms.", stopwatch.ElapsedMilliseconds);
    }

    /// <summary>
    /// Same grouping as the key fetcher matrix, keyed by the archive types each archive fetcher
    /// reports.
    /// </summary>
    private void PopulateArchiveKeyFetcherMatrix(IEnumerable<IArchiveCacheKeyFetcher> archiveCacheKeyFetchers)
    {
        _logger.Information("Starting to populate archive key fetcher matrix.");
        var stopwatch = Stopwatch.StartNew();

        var dictionary = new Dictionary<Type, IArchiveCacheKeyFetcher[]>();
        
        foreach (var archiveCacheKeyFetcher in archiveCacheKeyFetchers)
        {
            archiveCacheKeyFetcher.GetArchiveTypes().ToList().ForEach(type =>
            {
                if (dictionary.TryGetValue(type, out var hashSet))
                {
                    hashSet = hashSet.Union([archiveCacheKeyFetcher]).ToArray();
                    dictionary[type] = hashSet;
                }
                else
                {
                    dictionary.Add(type, [archiveCacheKeyFetcher]);
                }
            });
        }
        
        ArchiveKeyFetcherMatrix = new ReadOnlyDictionary<Type, IArchiveCacheKeyFetcher[]>(dictionary);
        _logger.Information("Finished populating archive key fetcher matrix in {ElapsedMilliseconds}ms.", stopwatch.ElapsedMilliseconds);
    }
}
