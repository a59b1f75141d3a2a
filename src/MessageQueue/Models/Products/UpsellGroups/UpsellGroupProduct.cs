/*
 * One product variant offered inside an upsell group, with a price, a HasOwnPrice flag and a
 * SortPosition. The constructor stores every argument unchanged, and protobuf field numbers 1 to 8
 * fix the wire layout. GetDtoVersion reports 1.0.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Products.UpsellGroups;

using System;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

[ProtoContract]
public class UpsellGroupProduct : IMessageQueueDto
{
    public UpsellGroupProduct(
        Guid id,
        DateTime created,
        DateTime modified,
        Guid productId,
        Guid variantId,
        PricePerUnitMoney price,
        bool hasOwnPrice,
        SortPosition position)
    {
        Id = id;
        Created = created;
        Modified = modified;
        ProductId = productId;
        VariantId = variantId;
        Price = price;
        HasOwnPrice = hasOwnPrice;
        Position = position;
    }

    public UpsellGroupProduct()
    {
    }

    [ProtoMember(1)]
    public Guid Id { get; set; }

    [ProtoMember(2)]
    public DateTime Created { get; set; }

    [ProtoMember(3)]
    public DateTime Modified { get; set; }

    [ProtoMember(4)]
    public Guid ProductId { get; set; }

    [ProtoMember(5)]
    public Guid VariantId { get; set; }

    [ProtoMember(6)]
    public PricePerUnitMoney Price { get; set; }

    /// <summary>
    /// Kept separate from Price; the constructor accepts any pairing of the two, so readers must
    /// consult this flag themselves.
    /// </summary>
    [ProtoMember(7)]
    public bool HasOwnPrice { get; set; }

    [ProtoMember(8)]
    public SortPosition Position { get; set; }

    public Version GetDtoVersion()
    {
        return new Version(1, 0);
    }
}
