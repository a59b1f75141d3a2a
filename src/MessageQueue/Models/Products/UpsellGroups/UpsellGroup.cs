/*
 * Message-queue contract for a named upsell group of one tenant, carrying the products it offers
 * and the outlets it is shared to. The constructor stores both collections by reference, with no
 * copy or null check. GetDtoVersion reports 1.0, and protobuf field numbers 1 to 8 fix the wire
 * layout.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Products.UpsellGroups;

using System;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.Dtos;
using ProtoBuf;

[ProtoContract]
public class UpsellGroup : IMessageQueueDto
{
    public UpsellGroup(
        Guid id,
        DateTime created,
        DateTime modified,
        Guid tenantId,
        string name,
        DateTime? deleted,
        IReadOnlyCollection<UpsellGroupProduct> products,
        IReadOnlyCollection<UpsellGroupShareItem> outletShares)
    {
        Id = id;
        Created = created;
        Modified = modified;
        TenantId = tenantId;
        Name = name;
        Deleted = deleted;
        Products = products;
        OutletShares = outletShares;
    }

    public UpsellGroup()
    {
    }

    [ProtoMember(1)]
    public Guid Id { get; set; }

    [ProtoMember(2)]
    public DateTime Created { get; set; }

    [ProtoMember(3)]
    public DateTime Modified { get; set; }
    
    [ProtoMember(4)]
    public Guid TenantId { get; set; }

    [ProtoMember(5)]
    public string Name { get; set; }

    /// <summary>
    /// A null Deleted means no deletion time is recorded.
    /// </summary>
    [ProtoMember(6)]
    public DateTime? Deleted { get; set; }

    /// <summary>
    /// Each entry is an UpsellGroupProduct with its own price and sort position.
    /// </summary>
    [ProtoMember(7)]
    public IReadOnlyCollection<UpsellGroupProduct> Products { get; set; }

    [ProtoMember(8)]
    public IReadOnlyCollection<UpsellGroupShareItem> OutletShares { get; set; }

    public Version GetDtoVersion()
    {
        return new Version(1, 0);
    }
}
