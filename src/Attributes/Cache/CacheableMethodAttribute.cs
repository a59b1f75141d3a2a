/*
 * Describes how a method's result is cached: key, hashset flag, cached and output types, and the
 * primary and attached entity types.
 */
namespace Weltetor.Wildcat.Shared.Attributes.Cache;

[AttributeUsage(AttributeTargets.Method)]
public class CacheableMethodAttribute : Attribute
{
    public CacheableMethodAttribute(
        bool isHashset,
        string key,
        Type cachedType,
        Type outputType,
        Type primaryEntityType,
        params Type[] attachedEntityTypes)
    {
        IsHashset = isHashset;
        Key = key;
        CachedType = cachedType;
        OutputType = outputType;
        PrimaryEntityType = primaryEntityType;
        AttachedEntityTypes = attachedEntityTypes;
        // For a generic type whose definition implements ICollection, the element type's name is
        // used. For example, List<OrderDto> gives "OrderDto", while a plain OrderDto gives its own
        // name.
        DtoKey = CachedType is { IsGenericType: true, } &&
                               CachedType.GetGenericTypeDefinition().GetInterfaces().Contains(typeof(System.Collections.ICollection))
            ? CachedType.GenericTypeArguments[0].Name
            : CachedType.Name;
    }

    public bool IsHashset { get; }
    public string Key { get; }
    public string DtoKey { get; }
    public Type CachedType { get; }
    public Type OutputType { get; }
    public Type PrimaryEntityType { get; }
    public Type[] AttachedEntityTypes { get; }
}
