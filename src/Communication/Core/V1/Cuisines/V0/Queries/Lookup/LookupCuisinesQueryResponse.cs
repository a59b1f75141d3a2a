using System.Runtime.Serialization;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Cuisines.V0.Queries.Lookup;

/// <summary>
/// Map of cuisine id to name; ids without a match are simply absent.
/// </summary>
[DataContract]
public sealed class LookupCuisinesQueryResponse
{
    [DataMember(Order = 1)]
    public Dictionary<Guid, string> Names { get; private set; } = new();

    // Constructor principal
    public LookupCuisinesQueryResponse(Dictionary<Guid, string> names)
    {
        // Null becomes an empty map, so callers can read Names without a null check.
        Names = names ?? [];
    }

    // Constructor vacío privado para ser usado por protobuf
    private LookupCuisinesQueryResponse() { }
}
