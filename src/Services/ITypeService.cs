namespace Weltetor.Wildcat.Shared.Services;

/// <summary>
/// Lookups by name may match several types, so those return arrays; a full name returns one type or
/// null.
/// </summary>
public interface ITypeService
{
    // Return a type from the referenced assemblies by full name
    Type? GetTypeByFullName(string fullName);

    // Returns a list of types from the referenced assemblies by name
    Type[] GetTypeByName(string name);

    // Returns an enumerable list of types from the referenced assemblies by name, optionally filtering by base type
    IEnumerable<Type> GetTypeByName<T>(string name);

    // Returns a list of implementing types from the referenced assemblies by type
    Type[] GetImplementingTypes(Type type);

    // Returns a list of types from the referenced assemblies that are dependant on the declared type.
    //   If the declared type has a list of IListEntryEvent than all classes derived from IListEntryEvent
    //   will be added to the list and returned. It is done this way, because List<IListEntryEvent>
    //   actually is a list of type List<BasketAddedItemEvent>, List<BasketItemUpdatedEvent> and so on.
    IReadOnlyList<Type> EnumerateDependantTypes(Type type);
}
