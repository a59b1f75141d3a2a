/*
 * Carries a cancellation for a booking gift card charge: tenant, outlet, card, reservation and
 * operation identifiers, the payment and visit credit as Money, and the payment deadline. Its
 * fields and numbers match the debit command one for one.
 */
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.BookingGiftCards.V0;

[ProtoContract]
public sealed class CancelBookingGiftCardCommand
{
    // Constructor principal: se usa SIEMPRE manualmente
    public CancelBookingGiftCardCommand(
        Guid tenantId,
        Guid outletId,
        Guid giftCardId,
        Guid reservationId,
        Guid operationId,
        Money payment,
        Money visitCredit,
        DateTime paymentDeadline)
    {
        TenantId = tenantId;
        OutletId = outletId;
        GiftCardId = giftCardId;
        ReservationId = reservationId;
        OperationId = operationId;
        Payment = payment;
        VisitCredit = visitCredit;
        PaymentDeadline = paymentDeadline;
    }

    // Constructor especial para Protobuf-net
    private CancelBookingGiftCardCommand() { }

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
    public Money Payment { get; private set; }

    [ProtoMember(7)]
    public Money VisitCredit { get; private set; }

    /// <summary>
    /// WellKnown sends the deadline as a google.protobuf.Timestamp; a peer reading this field in
    /// protobuf-net's default DateTime format would misread it, so both sides must agree.
    /// </summary>
    [ProtoMember(8, DataFormat = DataFormat.WellKnown)]
    public DateTime PaymentDeadline { get; private set; }
}
