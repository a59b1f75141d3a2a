/*
 * Requests that gift card products go back to the customer: it identifies tenant, outlet, card,
 * reservation and operation and lists each product line with the quantity to return.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.BookingGiftCards.V0;

[ProtoContract]
public sealed class ReturnBookingGiftProductsCommand
{
    // Constructor principal
    public ReturnBookingGiftProductsCommand(
        Guid tenantId,
        Guid outletId,
        Guid giftCardId,
        Guid reservationId,
        Guid operationId,
        List<BookingGiftProductQuantity> lines)
    {
        TenantId = tenantId;
        OutletId = outletId;
        GiftCardId = giftCardId;
        ReservationId = reservationId;
        OperationId = operationId;
        Lines = lines;
    }

    // Constructor sin parámetros para protobuf
    private ReturnBookingGiftProductsCommand()
    {
        // With this empty list, a command sent with no lines deserializes to an empty list instead
        // of null; the public constructor stores lines as given.
        Lines = new List<BookingGiftProductQuantity>();
    }

    [ProtoMember(1)]
    public Guid TenantId { get; private set; }

    [ProtoMember(2)]
    public Guid OutletId { get; private set; }

    [ProtoMember(3)]
    public Guid GiftCardId { get; private set; }

    [ProtoMember(4)]
    public Guid ReservationId { get; private set; }

    [ProtoMember(5)]
    public Guid OperationId { get; private set; }

    [ProtoMember(6)]
    public List<BookingGiftProductQuantity> Lines { get; private set; }
}
