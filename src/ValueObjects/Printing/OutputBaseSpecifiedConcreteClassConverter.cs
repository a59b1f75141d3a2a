using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Weltetor.Wildcat.Shared.ValueObjects.Printing;

/// <summary>
/// Contract resolver that stops a converter declared on OutputBase from being applied again to its
/// concrete subclasses.
/// </summary>
public class OutputBaseSpecifiedConcreteClassConverter : DefaultContractResolver
{
    protected override JsonConverter ResolveContractConverter(Type objectType)
    {
        if (typeof(OutputBase).IsAssignableFrom(objectType) && !objectType.IsAbstract)
            return null; // pretend the base class converter is not specified (thus avoiding a stack overflow)
        return base.ResolveContractConverter(objectType);
    }
}
