using System.Collections.Concurrent;
using System.Reflection;

namespace Weltetor.Wildcat.Shared.Services;

/// <summary>
/// Looks types up in the assemblies loaded into the application domain; assemblies whose types fail to
/// load contribute the types that did load.
/// </summary>
public class TypeService : ITypeService
{
    private readonly ConcurrentDictionary<string, Type?> _typesByFullName = new(StringComparer.Ordinal);

    public Type? GetTypeByFullName(string fullName) =>
        _typesByFullName.GetOrAdd(fullName, name => AllTypes().FirstOrDefault(type => type.FullName == name));

    public Type[] GetTypeByName(string name) => AllTypes().Where(type => type.Name == name).ToArray();

    public IEnumerable<Type> GetTypeByName<T>(string name) => GetTypeByName(name).Where(typeof(T).IsAssignableFrom);

    public Type[] GetImplementingTypes(Type type) =>
        AllTypes().Where(candidate => candidate != type && type.IsAssignableFrom(candidate)).ToArray();

    public IReadOnlyList<Type> EnumerateDependantTypes(Type type)
    {
        var found = new HashSet<Type>();
        AddDependantTypes(type, found);
        return found.ToList();
    }

    // The declared type, the types of its public properties and their generic arguments, and for an
    // interface or abstract class every concrete type implementing it.
    private void AddDependantTypes(Type type, HashSet<Type> found)
    {
        if (type.IsGenericType)
        {
            foreach (var argument in type.GetGenericArguments())
            {
                AddDependantTypes(argument, found);
            }
        }

        if (type.IsPrimitive || type == typeof(string) || type.Assembly == typeof(object).Assembly || !found.Add(type))
        {
            return;
        }

        if (type.IsInterface || type.IsAbstract)
        {
            foreach (var implementation in GetImplementingTypes(type).Where(t => !t.IsInterface && !t.IsAbstract))
            {
                AddDependantTypes(implementation, found);
            }
        }

        foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            AddDependantTypes(property.PropertyType, found);
        }
    }

    private static IEnumerable<Type> AllTypes() =>
        AppDomain.CurrentDomain.GetAssemblies().SelectMany(assembly =>
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException exception)
            {
                return exception.Types.Where(type => type is not null).Select(type => type!);
            }
        });
}
