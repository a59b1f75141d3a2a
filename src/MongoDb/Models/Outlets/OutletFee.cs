/*
 * Immutable link from an outlet to a fee by id, with its own entry id and timestamps. It records
 * the order formats the fee applies to, in a property named OrderFormats; OpeningHours uses the
 * same enum type under the singular name OrderFormat. Outlet.Fees holds these links.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using System;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Outlets;
public class OutletFee : IDto
{
    [System.Text.Json.Serialization.JsonConstructor]
    public OutletFee(
        Guid id,
        Guid feeId,
        OrderFormats orderFormats,
        DateTime created,
        DateTime modified
        )
    {
        Id = id;
        FeeId = feeId;
        OrderFormats = orderFormats;
        Created = created;
        Modified = modified;
    }
    #region Properties
    public Guid Id { get; }
    public Guid FeeId { get; }
    public OrderFormats OrderFormats { get; }
    public DateTime Created { get; }
    public DateTime Modified { get; }
    #endregion Properties
}
