/*
 * Returns the outcome of a cancel: the operation id, an optional transaction id, the payment and
 * visit credit as Money, and an optional cancellation time. The nullable members allow a reply
 * with no transaction or cancellation time, and CancelledAt travels as a WellKnown timestamp.
 */
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.BookingGiftCards.V0;

[ProtoContract]
public sealed class CancelBookingGiftCardResponse
{
    // Constructor principal
    public CancelBookingGiftCardResponse(
        Guid operationId,
        Guid? transactionId,
        Money payment,
        Money visitCredit,
        DateTime? cancelledAt)
    {
        OperationId = operationId;
        TransactionId = transactionId;
        Payment = payment;
        VisitCredit = visitCredit;
        CancelledAt = cancelledAt;
    }

    // Constructor sin parámetros para Protobuf
    private CancelBookingGiftCardResponse() { }

    [ProtoMember(1)]
    public Guid OperationId { get; private set; }

    [ProtoMember(2)]
    public Guid? TransactionId { get; private set; }

    [ProtoMember(3)]
    public Money Payment { get; private set; }

    [ProtoMember(4)]
    public Money VisitCredit { get; private set; }

    [ProtoMember(5, DataFormat = DataFormat.WellKnown)]
    public DateTime? CancelledAt { get; private set; }
}
