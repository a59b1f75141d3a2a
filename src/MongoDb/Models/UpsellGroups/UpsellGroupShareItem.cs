/*
 * Marks one outlet that an upsell group is shared with. It holds the outlet id plus its own id and
 * its created and modified timestamps, all read-only after construction.
 */
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.UpsellGroups;

public class UpsellGroupShareItem : IDto
{
    [JsonConstructor]
    public UpsellGroupShareItem(
        Guid id,
        DateTime created,
        DateTime modified,
        Guid outletId)
    {
        Id = id;
        Created = created;
        Modified = modified;
        OutletId = outletId;
    }

    public Guid Id { get; }

    public DateTime Created { get; }

    public DateTime Modified { get; }

    public Guid OutletId { get; }
}
