namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Products.PricePresets;

using System;
using ProtoBuf;

/// <summary>
/// Grants a price preset to one outlet. Properties lack ProtoMember attributes.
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

    public Guid Id { get; set; }
    public DateTime Created { get; set; }
    public DateTime Modified { get; set; }
    public Guid OutletId { get; set; }
}
