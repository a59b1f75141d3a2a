/*
 * Immutable link from an outlet to a cuisine by the cuisine's id, with its own entry id and
 * creation and modification times. Outlet.Cuisines holds these, and nothing here stops the same
 * cuisine appearing twice.
 */
using Weltetor.Wildcat.Shared.Dtos;
using System;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Outlets;
public class OutletCuisine : IDto
{
    [System.Text.Json.Serialization.JsonConstructor]
    public OutletCuisine(
        Guid id,
        Guid cuisineId,
        DateTime created,
        DateTime modified
        )
    {
        Id = id;
        CuisineId = cuisineId;
        Created = created;
        Modified = modified;
    }
    #region Properties
    public Guid Id { get; }
    public Guid CuisineId { get; }
    public DateTime Created { get; }
    public DateTime Modified { get; }
    #endregion Properties
}
