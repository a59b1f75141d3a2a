/*
 * Immutable record linking a price preset to one outlet by OutletId, with its own id and
 * timestamps. PricePreset.OutletShares holds these, and the same outlet can appear more than once.
 */
using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.PricePresets;

public class PricePresetShareItem : IDto
{
    #region ctor

    [System.Text.Json.Serialization.JsonConstructor]
    public PricePresetShareItem(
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

    #endregion ctor

    #region Properties

    public Guid Id { get; }
    public DateTime Created { get; }
    public DateTime Modified { get; }
    public Guid OutletId { get; }

    #endregion Properties
}
