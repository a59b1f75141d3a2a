/*
 * Share entry stored in PricePreset.OutletShares. It has its own Id, points to the outlet through
 * OutletId, and records created and modified times.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Products.PricePresets;

using System;
using ProtoBuf;

/// <summary>
/// Grants a price preset to one outlet.
/// </summary>
[ProtoContract]
public class PricePresetShareItem
{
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
    
    public PricePresetShareItem()
    {
    }

    [ProtoMember(1)]
    public Guid Id { get; set; }
    [ProtoMember(2)]
    public DateTime Created { get; set; }
    [ProtoMember(3)]
    public DateTime Modified { get; set; }
    /// <summary>
    /// Protobuf field numbers 1 to 4 fix the wire layout and must stay stable.
    /// </summary>
    [ProtoMember(4)]
    public Guid OutletId { get; set; }
}
