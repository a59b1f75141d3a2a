/*
 * Records that a gift card was returned, with the card id, the return time and an optional end of
 * validity.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1;

[ProtoContract]
public sealed class ReservationGiftProductReturn
{
    public ReservationGiftProductReturn(Guid giftCardId, DateTime returnedAt, DateTime? validUntil)
    {
        GiftCardId = giftCardId;
        ReturnedAt = returnedAt;
        ValidUntil = validUntil;
    }

    private ReservationGiftProductReturn()
    {
    }

    [ProtoMember(1)]
    public Guid GiftCardId { get; private set; }

    [ProtoMember(2)]
    public DateTime ReturnedAt { get; private set; }

    /// <summary>
    /// When null, protobuf-net omits the field and the receiver reads null.
    /// </summary>
    [ProtoMember(3)]
    public DateTime? ValidUntil { get; private set; }
}
