/*
 * Request to pay with a gift card, built by GiftCardClient.UseGiftCardAsync. It holds the outlet,
 * card id, payment amount, tenant user, order number, card pin and sold items as protobuf-net
 * fields 1 to 7.
 */
using System;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.UseGiftCard;

[ProtoContract]
public class UseGiftCardCommand
{
    public UseGiftCardCommand(
        Guid outletId,
        Guid giftCardId,
        Money payment,
        Guid tenantUserId,
        long orderNumber,
        string cardPin,
        List<SaleItemModel> items)
    {
        OutletId = outletId;
        GiftCardId = giftCardId;
        Payment = payment;
        TenantUserId = tenantUserId;
        OrderNumber = orderNumber;
        CardPin = cardPin;
        Items = items;
    }

    private UseGiftCardCommand()
    {
    }

    [ProtoMember(1)]
    public Guid OutletId { get; private set; }

    [ProtoMember(2)]
    public Guid GiftCardId { get; private set; }

    [ProtoMember(3)]
    public Money Payment { get; private set; }

    [ProtoMember(4)]
    public Guid TenantUserId { get; private set; }

    [ProtoMember(5)]
    public long OrderNumber { get; private set; }

    [ProtoMember(6)]
    public string CardPin { get; private set; }

    /// <summary>
    /// The constructor stores the caller's list reference as given. Each entry is serialized as a
    /// nested SaleItemModel message.
    /// </summary>
    [ProtoMember(7)]
    public List<SaleItemModel> Items { get; private set; }
}
