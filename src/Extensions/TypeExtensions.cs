/*
 * Reflection helpers used with database models. They load types from assemblies without throwing,
 * classify types as nullable, simple or enumerable, and unwrap element types. They also derive a
 * Guid for each closed generic type and read DatabaseModelPropertiesAttribute for collection name,
 * version and time to live. Collection name and per-database version go through
 * GetDatabaseAttributeByType, so the first attribute whose Type flags include the requested
 * database type decides the result.
 */
using System.Reflection;
using Weltetor.Wildcat.Shared.Databases;

namespace Weltetor.Wildcat.Shared.Extensions;

/// <summary>
///     Extension methods for type checking and manipulation.
///     Used for type related database models.
/// </summary>
public static class TypeExtensions
{
    /// <summary>
    /// If any type in the assembly fails to load, the whole assembly yields no types, including the
    /// ones that did load.
    /// </summary>
    public static IEnumerable<Type> TryGetAllTypes(this System.Reflection.Assembly assembly)
    {
        try
        {
            return assembly.GetTypes();
        }
        catch (System.Reflection.ReflectionTypeLoadException)
        {
            return Enumerable.Empty<Type>();
        }
    }

    public static IEnumerable<Type> TryGetAllTypes(this AppDomain assembly)
    {
        // Assemblies whose types fail to load add nothing, so the combined sequence can be
        // incomplete without any error.
        return assembly.GetAssemblies().SelectMany(i => TryGetAllTypes(i));
    }

    public static bool IsNullable(this Type type)
    {
        // Every reference type counts as nullable, and a value type only when it is Nullable<T>:
        // int is false, while int? and string are true.
        return !type.IsValueType ||
               type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
    }

    public static bool IsSimpleType(this Type type)
    {
        // Nullable, generic enumerable and array types are unwrapped first, so int?, List<int> and
        // int[] all count as simple.
        var actualType = type.GetRealType();

        return actualType.IsPrimitive || actualType.IsEnum || actualType == typeof(string) ||
               actualType == typeof(decimal) || actualType == typeof(DateTime) ||
               actualType == typeof(DateTimeOffset) || actualType == typeof(TimeSpan);
    }

    public static object? GetDefaultValue(this Type type)
    {
        // Reference types and Nullable<T> give null, so only non-nullable value types reach
        // Activator; for int the result is 0.
        if (IsNullable(type)) return null;

        if ((type.IsValueType || type.IsPrimitive) == false) return null;

        return Activator.CreateInstance(type);
    }

    public static Type GetRealType(this Type type)
    {
        // Only the first generic argument is returned, so Dictionary<string, int> gives string;
        // other generic types that are neither Nullable nor enumerable come back unchanged.
        if (type.IsGenericType)
        {
            if (type.GetGenericTypeDefinition() == typeof(Nullable<>) || IsEnumerable(type))
                return type.GenericTypeArguments[0];

            return type;
        }

        if (type.IsArray)
        {
            return type.GetElementType()!;
        }

        return type;
    }

    public static Guid GetTypeGuid(this Type type)
    {
        return GetTypeGuid(type, 0);
    }

    /// <summary>
    /// Generic arguments are folded in by XOR, each rotated by its position, so that closed generic types get distinct Guids.
    /// Recursion stops past depth 10.
    /// </summary>
    private static Guid GetTypeGuid(this Type type, int depth)
    {
        if (type.IsGenericType == false || depth > 10)
            return type.GUID;

        var guidBytes = type.GUID.ToByteArray();
        var argumentIndex = 0;
        foreach (var genericArgument in type.GenericTypeArguments)
        {
            var innerGuidBytes = genericArgument.GetTypeGuid(depth + 1).ToByteArray();
            // Each byte is XORed with an inner byte shifted by argumentIndex: for the second
            // argument, byte 0 takes inner byte 1, and byte 15 wraps to inner byte 0.
            for (var i = 0; i < guidBytes.Length; i++)
                guidBytes[i] ^= innerGuidBytes[(i + argumentIndex) % innerGuidBytes.Length];
            argumentIndex++;
        }

        return new Guid(guidBytes);
    }

    public static bool IsEnumerable(this Type type)
    {
        // string and byte[] are excluded even though they implement IEnumerable<char> and
        // IEnumerable<byte>.
        if (type == typeof(string) || type == typeof(byte[])) return false;

        // IEnumerable<> itself is tested directly, because GetInterfaces does not list an
        // interface type among its own interfaces.
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>)) return true;

        return type.GetInterfaces().Any(i =>
            i.IsGenericType &&
            i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
    }

    public static Type[]? GetDictionaryGenericTypes(this Type type)
    {
        // Finds the first IEnumerable<KeyValuePair<K, V>> the type implements and returns [K, V]:
        // Dictionary<string, int> gives [string, int]. Any type with such an interface matches,
        // and null means there is none.
        var dictinaryType = type.GetInterfaces()
            .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))
            .Where(i => i.GenericTypeArguments[0].IsGenericType &&
                        i.GenericTypeArguments[0].GetGenericTypeDefinition() == typeof(KeyValuePair<,>))
            .Select(i => i.GenericTypeArguments[0]).FirstOrDefault();

        if (dictinaryType != null)
        {
            return dictinaryType.GenericTypeArguments;
        }

        return null;
    }

    public static string GetDatabaseCollectionName(this Type type, DatabaseType libraryType)
    {
        var attribute = type.GetDatabaseAttributeByType(libraryType);
        // Falls back to the bare type name when no attribute matches or its CollectionName is null
        // or empty.
        if (!string.IsNullOrEmpty(attribute?.CollectionName)) return attribute.CollectionName;

        return type.Name;
    }

    public static DatabaseModelPropertiesAttribute? GetDatabaseAttributeByType(this Type type, DatabaseType libraryType)
    {
        foreach (var attr in type.GetCustomAttributes())
            if (attr is DatabaseModelPropertiesAttribute attribute && attribute.Type.HasFlag(libraryType))
                return attribute;

        return null;
    }

    public static Version GetHighestDatabaseVersion(this Type type)
    {
        // Looks at every DatabaseModelPropertiesAttribute, whatever its database type, keeps the
        // largest version, and defaults to 1.0 when there is none.
        Version? highest = null;
        foreach (var attr in type.GetCustomAttributes())
        {
            if (attr is DatabaseModelPropertiesAttribute modelAttr)
            {
                var attrVersion = modelAttr.GetVersion();
                if (highest == null || attrVersion > highest)
                    highest = attrVersion;
            }
        }
        return highest ?? new Version(1, 0);
    }

    public static IEnumerable<System.Reflection.PropertyInfo> GetPublicNonStaticProperties(this Type t)
    {
        foreach (var prop in t.GetProperties())
        {
            var getMeth = prop.GetGetMethod();
            // GetProperties returns public instance and static properties; this also drops
            // write-only properties, those with a non-public getter and statics.
            if (getMeth != null && getMeth.IsPublic && !getMeth.IsStatic)
                yield return prop;
        }
    }

    public static Version GetDatabaseVersion(this Type type, DatabaseType databaseType)
    {
        // Requires an attribute matching databaseType; without one the null-forgiving access
        // throws instead of falling back.
        return type.GetDatabaseAttributeByType(databaseType)!.GetVersion();
    }

    public static TimeSpan GetTimeToLive(this Type type)
    {
        // The time to live comes from the first DatabaseModelPropertiesAttribute of any database
        // type, and is zero when there is none.
        foreach (var attr in type.GetCustomAttributes())
            if (attr is DatabaseModelPropertiesAttribute attribute)
                return attribute.GetTimeToLive();

        return TimeSpan.Zero;
    }
}
