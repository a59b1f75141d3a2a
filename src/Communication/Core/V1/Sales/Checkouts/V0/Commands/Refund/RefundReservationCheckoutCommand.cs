using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checkouts.V0.Commands.Refund;

[ProtoContract]
public class RefundReservationCheckoutCommand
{
    /// <summary>
    /// The idempotency key is what stops a retried refund from paying out twice, so a retry must
    /// reuse the same key.
    /// </summary>
    public RefundReservationCheckoutCommand(
        Guid outletId,
        Guid checkoutId,
        Guid reservationId,
        decimal refundAmount,
        string reason,
        string idempotencyKey)
    {
        OutletId = outletId;
        CheckoutId = checkoutId;
        ReservationId = reservationId;
        // The amount to refund is given in the currency of the original checkout, because this
        // command has no currency field.
        RefundAmount = refundAmount;
        Reason = reason;
        IdempotencyKey = idempotencyKey;
    }

    // Parameterless constructor used by ProtoBuf deserialization
    private RefundReservationCheckoutCommand() { }

    /// <summary>Gets the outlet identifier.</summary>
    [ProtoMember(1)]
    public Guid OutletId { get; private set; }

    /// <summary>Gets the checkout identifier to be refunded.</summary>
    [ProtoMember(2)]
    public Guid CheckoutId { get; private set; }

    /// <summary>Gets the reservation identifier.</summary>
    [ProtoMember(3)]
    public Guid ReservationId { get; private set; }

    /// <summary>Gets the amount to refund.</summary>
    [ProtoMember(4)]
    public decimal RefundAmount { get; private set; }

    /// <summary>Gets the reason for the refund.</summary>
    [ProtoMember(5)]
    public string Reason { get; private set; }

    /// <summary>Gets the idempotency key to prevent duplicate refunds.</summary>
    [ProtoMember(6)]
    public string IdempotencyKey { get; private set; }
}
