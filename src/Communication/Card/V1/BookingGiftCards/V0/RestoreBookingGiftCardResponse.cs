/*
 * Reports a completed restore: operation and transaction ids, the amount put back, an optional end
 * of validity for it, and when the restore happened.
 */
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.BookingGiftCards.V0;

[ProtoContract]
public sealed class RestoreBookingGiftCardResponse
{
    public RestoreBookingGiftCardResponse(Guid operationId,
                                          Guid transactionId,
                                          Money amount,
                                          DateTime? validUntil,
                                          DateTime restoredAt)
    {
        OperationId = operationId;
        TransactionId = transactionId;
        Amount = amount;
        ValidUntil = validUntil;
        RestoredAt = restoredAt;
    }

    private RestoreBookingGiftCardResponse()
    {

    }

    [ProtoMember(1)]
    public Guid OperationId { get; private set; }

    [ProtoMember(2)]
    public Guid TransactionId { get; private set; }

    [ProtoMember(3)]
    public Money Amount { get; private set; }

    /// <summary>
    /// ValidUntil uses the default DateTime encoding while RestoredAt below uses the WellKnown
    /// timestamp, so the two date fields are encoded differently on the wire.
    /// </summary>
    [ProtoMember(4)]
    public DateTime? ValidUntil { get; private set; }

    [ProtoMember(5, DataFormat = DataFormat.WellKnown)]
    public DateTime RestoredAt { get; private set; }
}
