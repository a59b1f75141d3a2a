/*
 * Asks for a debit to be reversed: besides tenant, outlet, card, reservation and operation
 * identifiers, it names the debit by DebitId and the Money amount to put back. Unlike the debit
 * and cancel commands, it has no deadline and a single amount; DebitId takes field 5, so
 * OperationId is field 6 here.
 */
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;
namespace Weltetor.Wildcat.Shared.Communication.Card.V1.BookingGiftCards.V0;

[ProtoContract]
public sealed class RestoreBookingGiftCardCommand
{
    // Constructor principal
    public RestoreBookingGiftCardCommand(
        Guid tenantId,
        Guid outletId,
        Guid giftCardId,
        Guid reservationId,
        Guid debitId,
        Guid operationId,
        Money amount)
    {
        TenantId = tenantId;
        OutletId = outletId;
        GiftCardId = giftCardId;
        ReservationId = reservationId;
        DebitId = debitId;
        OperationId = operationId;
        Amount = amount;
    }

    // Constructor para Protobuf
    private RestoreBookingGiftCardCommand() { }

    [ProtoMember(1)]
    public Guid TenantId { get; private set; }

    [ProtoMember(2)]
    public Guid OutletId { get; private set; }

    [ProtoMember(3)]
    public Guid GiftCardId { get; private set; }

    [ProtoMember(4)]
    public Guid ReservationId { get; private set; }

    [ProtoMember(5)]
    public Guid DebitId { get; private set; }

    [ProtoMember(6)]
    public Guid OperationId { get; private set; }

    [ProtoMember(7)]
    public Money Amount { get; private set; }
}
