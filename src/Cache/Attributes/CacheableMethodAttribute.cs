/*
 * Marks a method as cacheable with a key, a hash-set flag, cached and output types, a primary
 * entity type and attached entity types. It also derives a DtoKey from the cached type.
 */
using System.Collections;

namespace Weltetor.Wildcat.Shared.Cache.Attributes;

[AttributeUsage(AttributeTargets.Method)]
public class CacheableMethodAttribute : Attribute
{
    public CacheableMethodAttribute(bool isHashset, string key, Type cachedType, Type outputType, Type primaryEntityType,
        params Type[] attachedEntityTypes)
    {
        IsHashset = isHashset;
        Key = key;
        CachedType = cachedType;
        OutputType = outputType;
        PrimaryEntityType = primaryEntityType;
        AttachedEntityTypes = attachedEntityTypes;

        // A generic collection uses its first type argument, so List<OrderDto> gives "OrderDto".
        // Any other type uses its own name.
        if (CachedType.IsGenericType && CachedType.GetGenericTypeDefinition().GetInterfaces().Contains(typeof(ICollection)))
            DtoKey = CachedType.GenericTypeArguments[0].Name;
        else
            DtoKey = CachedType.Name;
    }


    public bool IsHashset { get; }
    public string Key { get; }
    public string DtoKey { get; }
    public Type CachedType { get; }
    public Type OutputType { get; }
    public Type PrimaryEntityType { get; }
    public Type[] AttachedEntityTypes { get; }
}
