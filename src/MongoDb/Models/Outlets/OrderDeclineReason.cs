/*
 * Immutable decline reason that an outlet keeps for orders. It has its own id, a reason text, a
 * grid position for placement, and creation and modification times. Outlet.DeclineReasons holds a
 * collection of them, and the constructor stores the text and position unchecked.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using System;
namespace Weltetor.Wildcat.Shared.MongoDb.Models.Outlets;
public class OrderDeclineReason : IDto
{
    [System.Text.Json.Serialization.JsonConstructor]
    public OrderDeclineReason(
        Guid id,
        string reason,
        GridPosition position,
        DateTime created,
        DateTime modified
        )
    {
        Id = id;
        Reason = reason;
        Position = position;
        Created = created;
        Modified = modified;
    }
    #region Properties
    public Guid Id { get; }
    public string Reason { get; }
    public GridPosition Position { get; }
    public DateTime Created { get; }
    public DateTime Modified { get; }
    #endregion Properties
}
