using MediatR;
using ProtoBuf;
using Weltetor.Wildcat.Shared.ValueObjects;
using Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.Publish;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0.Commands.Refund;

/// <summary>
/// Refund request for a gift card. Each ProtoMember number is the field's identity on the wire, so
/// renumbering or reusing a number breaks peers built against the current layout.
/// </summary>
[ProtoContract]
public class RefundGiftCardCommand
{
    /// <summary>
    /// Assigns every argument unchanged. No value is checked here.
    /// </summary>
    public RefundGiftCardCommand(Guid tenantId, Guid giftCardId, Guid? orderId,
        string transactionId, Guid outletId, string message, Money refundAmount,
        Guid? externalRefundReference, Guid? clientId, string externalReference)
    {
        TenantId = tenantId;
        GiftCardId = giftCardId;
        OrderId = orderId;
        TransactionId = transactionId;
        OutletId = outletId;
        Message = message;
        RefundAmount = refundAmount;
        ExternalRefundReference = externalRefundReference;
        ClientId = clientId;
        ExternalReference = externalReference;
    }

    /// <summary>
    /// Private parameterless constructor added for deserialization. Protobuf-net requires parameterless constructors.
    /// </summary>
    private RefundGiftCardCommand()
    {
    }

    [ProtoMember(1)]
    public Guid TenantId { get; private set; }

    [ProtoMember(2)]
    public Guid GiftCardId { get; private set; }

    [ProtoMember(3)]
    public Guid? OrderId { get; private set; }

    /// <summary>
    /// Carries the transaction id of the payment method on the payment record.
    /// </summary>
    [ProtoMember(4)]
    public string TransactionId { get; private set; } // use that from payment method in payment record

    [ProtoMember(5)]
    public Guid OutletId { get; private set; }

    [ProtoMember(6)]
    public string Message { get; private set; }

    [ProtoMember(7)]
    public Money RefundAmount { get; private set; }

    /// <summary>
    /// Carries the external refund reference of the payment method on the payment record.
    /// </summary>
    [ProtoMember(8)]
    public Guid? ExternalRefundReference { get; private set; } // use that from payment method in payment record
    
    /// <summary>
    /// Null is a valid value for this field.
    /// </summary>
    [ProtoMember(9)]
    public Guid? ClientId { get; private set; }
    
    /// <summary>
    /// is optional, should be used only when the caller needs to pass the original check id from third party solution
    /// </summary>
    [ProtoMember(10)]
    public string? ExternalReference { get; private set; }
}
