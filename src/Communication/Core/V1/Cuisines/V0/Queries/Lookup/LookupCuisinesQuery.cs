/*
 * Wraps the cuisine ids to look up; the empty-array initializer also runs for the private
 * constructor, so a message with no ids yields an empty array.
 */
using System.Runtime.Serialization;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Cuisines.V0.Queries.Lookup;

[DataContract]
public sealed class LookupCuisinesQuery
{
    [DataMember(Order = 1)]
    public Guid[] CuisineIds { get; private set; } = [];

    // Constructor principal
    public LookupCuisinesQuery(Guid[] cuisineIds)
    {
        CuisineIds = cuisineIds;
    }

    // Constructor privado sin parámetros para serialización
    private LookupCuisinesQuery() { }
}
