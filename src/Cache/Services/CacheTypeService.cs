/*
 * Finds request types marked with attached-entity attributes and flattens them into distinct
 * (entity type, request type) pairs. Each result is cached in a concurrent dictionary keyed by the
 * attribute type's GUID, so only the first call per attribute does the reflection scan. Two
 * threads that miss at the same time both scan, and TryAdd keeps whichever array is stored first.
 * GetAttachedEntityTypes scans every loaded assembly. GetCacheKeyAttachedEntityTypes asks the type
 * service for concrete implementations of the cacheable-key request interface.
 */
using System.Collections.Concurrent;
using Weltetor.Wildcat.Shared.Cache.Attributes;
using Weltetor.Wildcat.Shared.Cache.Services.Models;
using Weltetor.Wildcat.Shared.Services;

namespace Weltetor.Wildcat.Shared.Cache.Services;

public class CacheTypeService : ICacheTypeService
{
    private readonly ITypeService _typeService;
    /// <summary>
    /// The first tuple element holds an attached entity type, as the public return types name it.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, (Type Attribute, Type RequestType)[]> _attributedTypes = new();

    public CacheTypeService(ITypeService typeService)
    {
        _typeService = typeService;
    }

    public (Type EntityType, Type RequestType)[] GetAttachedEntityTypes()
    {
        if (_attributedTypes.TryGetValue(typeof(AttachedCacheEntityAttribute).GUID,
                out (Type Attribute, Type RequestType)[]? attributedTypesTuple))
        {
            return attributedTypesTuple;
        }

        // A request R whose attribute lists entities A and B yields (A, R) and (B, R). Distinct
        // removes pairs repeated by several attributes on the same type.
        attributedTypesTuple = GetAttributedTypes<AttachedCacheEntityAttribute>()
            .Select(type => new
            {
                Type = type, Attributes = type.GetCustomAttributes(typeof(AttachedCacheEntityAttribute), true)
                    as AttachedCacheEntityAttribute[]
            })
            .SelectMany(t => t.Attributes!.SelectMany(a => a.AttachedEntities), (type, entity) => (entity, type.Type))
            .Distinct().ToArray();

        if (attributedTypesTuple is not null)
        {
            _attributedTypes.TryAdd(typeof(AttachedCacheEntityAttribute).GUID, attributedTypesTuple);
        }

        return attributedTypesTuple;
    }

    public (Type EntityType, Type RequestType)[] GetCacheKeyAttachedEntityTypes()
    {
        if (_attributedTypes.TryGetValue(typeof(AttachedCacheKeyEntityAttribute).GUID,
                out (Type Attribute, Type RequestType)[]? attributedTypesTuple))
        {
            return attributedTypesTuple;
        }

        // Interfaces and abstract types are filtered out, so only instantiable request types are
        // returned.
        attributedTypesTuple = _typeService.GetImplementingTypes(typeof(ICacheableKeyRequest))
            .Where(t => !t.IsInterface && !t.IsAbstract)
            .SelectMany(type => type.GetCustomAttributes(typeof(AttachedCacheKeyEntityAttribute), true) as AttachedCacheKeyEntityAttribute[],
                (type, attr) => new { Type = type, Attribute = attr })
            .SelectMany(obj => obj.Attribute.AttachedEntities, (obj, entity) => (entity, obj.Type))
            .Distinct().ToArray();

        if (attributedTypesTuple is not null)
        {
            _attributedTypes.TryAdd(typeof(AttachedCacheKeyEntityAttribute).GUID, attributedTypesTuple);
        }

        return attributedTypesTuple;
    }

    private IEnumerable<Type> GetAttributedTypes<T>() where T : Attribute
    {
        // Inherited attributes count here and in the attribute read afterwards, so a request type
        // marked only through a base class is invalidated too.
        return EnumrateAllTypes().Where(type => type.IsDefined(typeof(T), true));
    }

    /// <summary>
    /// Yields types lazily, one assembly at a time. An assembly whose types cannot all load is
    /// skipped entirely.
    /// </summary>
    private IEnumerable<Type> EnumrateAllTypes()
    {
        foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            IEnumerable<Type> allTypes;
            try
            {
                allTypes = assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException)
            {
                // Skip assemblies that reference missing types.
                continue;
            }

            foreach (var type in allTypes)
            {
                yield return type;
            }
        }
    }
}
