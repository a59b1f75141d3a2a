/*
 * Asks whether RefundAmount may be refunded to one gift card of a tenant, as protobuf-net fields 1
 * to 3. GiftCardClient.ValidateGiftCardRefundAsync builds this request.
 */
using System;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.Validate;

[ProtoContract]
public class ValidateGiftCardRefundCommand
{
    public ValidateGiftCardRefundCommand(
        Guid tenantId,
        Guid giftCardId,
        Money refundAmount)
    {
        TenantId = tenantId;
        GiftCardId = giftCardId;
        RefundAmount = refundAmount;
    }

    private ValidateGiftCardRefundCommand()
    {
    }

    [ProtoMember(1)]
    public Guid TenantId { get; private set; }

    [ProtoMember(2)]
    public Guid GiftCardId { get; private set; }

    [ProtoMember(3)]
    public Money RefundAmount { get; private set; }
}
