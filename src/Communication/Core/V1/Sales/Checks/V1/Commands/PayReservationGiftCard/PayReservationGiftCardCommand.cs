/*
 * Asks to pay towards a reservation's check with a gift card, naming the card, the amount to
 * charge, a visit credit and a payment deadline. All values are set by the public constructor. The
 * private one exists for protobuf-net, which then fills the private setters by tag.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.PayReservationGiftCard;

[ProtoContract]
public class PayReservationGiftCardCommand
{
    public PayReservationGiftCardCommand(
        Guid tenantId,
        Guid outletId,
        Guid reservationId,
        Guid checkId,
        Guid giftCardId,
        string idempotencyKey,
        decimal paymentAmount,
        decimal visitCredit,
        long paymentDeadlineTicks)
    {
        TenantId = tenantId;
        OutletId = outletId;
        ReservationId = reservationId;
        CheckId = checkId;
        GiftCardId = giftCardId;
        IdempotencyKey = idempotencyKey;
        PaymentAmount = paymentAmount;
        VisitCredit = visitCredit;
        PaymentDeadlineTicks = paymentDeadlineTicks;
    }

    private PayReservationGiftCardCommand()
    {
    }

    [ProtoMember(1)] public Guid TenantId { get; private set; }
    [ProtoMember(2)] public Guid OutletId { get; private set; }
    [ProtoMember(3)] public Guid ReservationId { get; private set; }
    [ProtoMember(4)] public Guid CheckId { get; private set; }
    [ProtoMember(5)] public Guid GiftCardId { get; private set; }
    [ProtoMember(6)] public string IdempotencyKey { get; private set; }
    [ProtoMember(7)] public decimal PaymentAmount { get; private set; }
    [ProtoMember(8)] public decimal VisitCredit { get; private set; }
    /// <summary>
    /// The deadline travels as a raw long tick count rather than a DateTime, so sender and receiver
    /// must agree on how it is converted.
    /// </summary>
    [ProtoMember(9)] public long PaymentDeadlineTicks { get; private set; }
}
