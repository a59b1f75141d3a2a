using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checkouts.V0.Commands.Cancel;

[ProtoContract]
public class CancelReservationCheckoutCommand
{
    /// <summary>
    /// All four values are required, and none of them is validated on the client side.
    /// </summary>
    public CancelReservationCheckoutCommand(
        Guid outletId,
        Guid checkoutId,
        Guid reservationId,
        string idempotencyKey)
    {
        OutletId = outletId;
        CheckoutId = checkoutId;
        ReservationId = reservationId;
        IdempotencyKey = idempotencyKey;
    }

    // Parameterless constructor used by ProtoBuf deserialization
    private CancelReservationCheckoutCommand() { }

    /// <summary>Gets the outlet identifier.</summary>
    [ProtoMember(1)]
    public Guid OutletId { get; private set; }

    /// <summary>Gets the checkout identifier to cancel.</summary>
    [ProtoMember(2)]
    public Guid CheckoutId { get; private set; }

    /// <summary>Gets the reservation identifier.</summary>
    [ProtoMember(3)]
    public Guid ReservationId { get; private set; }

    /// <summary>Gets the idempotency key to prevent duplicate cancellations.</summary>
    [ProtoMember(4)]
    public string IdempotencyKey { get; private set; }
}
