/*
 * Finds, by reflection, pairs of attached entity type and declaring type. One method reads
 * AttachedCacheEntityAttribute on any loaded type; the other reads AttachedCacheKeyEntityAttribute
 * on concrete ICacheableKeyRequest implementations. Each result is stored under its attribute
 * type's GUID, so later calls return the same array.
 */
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Weltetor.Wildcat.Shared.Attributes.Cache;
using Weltetor.Wildcat.Shared.Services.Cache.Models;

namespace Weltetor.Wildcat.Shared.Services.Cache;
/// <summary>
/// A service that provides a list of types that have declared custom attributes from the Weltetor.Wildcat.Shared.Attributes.Cache namespace. 
/// Time is amortized for future requests via concurrent dictionary.
/// </summary>
[SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Generic reflection filtering does not support specifying exception. Using MediatR default.")]
public class CacheTypeService : ICacheTypeService {
    /// <summary>
    /// Each public method owns one entry, keyed by the GUID of its attribute type.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, (Type Entity, Type RequestType)[]> _attributedTypes = [];
    private readonly ITypeService _typeService;
    
    public CacheTypeService(ITypeService typeService)
    {
        _typeService = typeService;
    }
    
    public (Type Key, Type Payload)[] GetAttachedEntityTypes()
    {
        // If two threads miss at once, both compute an array. TryAdd keeps the first one, and the
        // second thread returns its own copy.
        if (_attributedTypes.TryGetValue(typeof(AttachedCacheEntityAttribute).GUID, out (Type Entity, Type RequestType)[]? result))
        {
            return result;
        }

        // Each attribute can list several entities, so a type T listing E1 and E2 yields (E1, T)
        // and (E2, T). Distinct removes repeated pairs by tuple equality.
        result = (from type in GetAttributedTypes<AttachedCacheEntityAttribute>()
            select new { RequestType = type, Attributes = type.GetCustomAttributes(typeof(AttachedCacheEntityAttribute), true) as AttachedCacheEntityAttribute[] }
            into t
            from entity in t.Attributes!.SelectMany(a => a.AttachedEntities)
            select (Entity: entity, t.RequestType))
            .Distinct().ToArray();

        if (result != null)
        {
            _attributedTypes.TryAdd(typeof(AttachedCacheEntityAttribute).GUID, result);
        }
        
        return result;
    }

    public (Type Key, Type Payload)[] GetCacheKeyAttachedEntityTypes()
    {
        if (_attributedTypes.TryGetValue(typeof(AttachedCacheKeyEntityAttribute).GUID, out (Type Entity, Type RequestType)[]? result))
        {
            return result;
        }

        // Interfaces and abstract types are skipped. Because attributes are read with inherit set
        // to true, attributes on base classes count as well.
        result = _typeService.GetImplementingTypes(typeof(ICacheableKeyRequest))
            .Where(t => !t.IsInterface && !t.IsAbstract)
            .SelectMany(type =>
                (type.GetCustomAttributes(typeof(AttachedCacheKeyEntityAttribute), true) as
                        AttachedCacheKeyEntityAttribute[])!
                .Select(attr => new
                {
                    Type = type, Attribute = attr
                })
                .SelectMany(obj => obj.Attribute.AttachedEntities,
                    (obj, entity) => (Entity: entity, obj.Type))).Distinct().ToArray();

        if (result != null)
        {
            _attributedTypes.TryAdd(typeof(AttachedCacheKeyEntityAttribute).GUID, result);
        }
        
        return result;
    }

    private IEnumerable<Type> GetAttributedTypes<T>()
        where T : System.Attribute
    {
        return EnumrateAllTypes().Where(type => type.IsDefined(typeof(T), true));
    }

    /// <summary>
    /// Types are enumerated lazily. An assembly whose types cannot all be loaded is skipped
    /// entirely, with none of its loadable types returned.
    /// </summary>
    private IEnumerable<Type> EnumrateAllTypes()
    {
        foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            IEnumerable<Type> types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException)
            {
                continue;
            }

            foreach (var type in types)
                yield return type;
        }
    }
}
