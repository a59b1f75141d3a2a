/*
 * Share entry held in UpsellGroup.OutletShares that links an upsell group to one outlet by
 * OutletId, with its own Id and timestamps. Like its parent, it reports DTO version 1.0.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Products.UpsellGroups;

using System;
using Weltetor.Wildcat.Shared.Dtos;
using ProtoBuf;

[ProtoContract]
public class UpsellGroupShareItem : IMessageQueueDto
{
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

    public UpsellGroupShareItem()
    {
    }

    [ProtoMember(1)]
    public Guid Id { get; set; }

    [ProtoMember(2)]
    public DateTime Created { get; set; }

    [ProtoMember(3)]
    public DateTime Modified { get; set; }

    /// <summary>
    /// Only reference to the outlet; the group itself is implied by the parent collection.
    /// </summary>
    [ProtoMember(4)]
    public Guid OutletId { get; set; }

    public Version GetDtoVersion()
    {
        return new Version(1, 0);
    }
}
