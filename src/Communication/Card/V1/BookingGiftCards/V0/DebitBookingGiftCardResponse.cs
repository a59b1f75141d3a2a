/*
 * Returns the result of a debit: the operation id, a transaction id that, unlike in the cancel
 * reply, cannot be null, and the payment and visit credit as Money. Protobuf-net builds it through
 * the private constructor.
 */
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.BookingGiftCards.V0;

[ProtoContract]
public sealed class DebitBookingGiftCardResponse
{
    // Constructor principal: se usa SIEMPRE manualmente
    public DebitBookingGiftCardResponse(
        Guid operationId,
        Guid transactionId,
        Money payment,
        Money visitCredit)
    {
        OperationId = operationId;
        TransactionId = transactionId;
        Payment = payment;
        VisitCredit = visitCredit;
    }

    // Constructor especial para serialización Protobuf
    private DebitBookingGiftCardResponse() { }

    [ProtoMember(1)]
    public Guid OperationId { get; private set; }

    [ProtoMember(2)]
    public Guid TransactionId { get; private set; }

    [ProtoMember(3)]
    public Money Payment { get; private set; }

    [ProtoMember(4)]
    public Money VisitCredit { get; private set; }
}
