/*
 * Names one gift card product line and the decimal quantity to act on, and serves as a line of the
 * product return command; the private constructor is for protobuf-net.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.BookingGiftCards.V0;

[ProtoContract]
public sealed class BookingGiftProductQuantity
{
    // Constructor principal
    public BookingGiftProductQuantity(Guid giftCardProductId, decimal quantity)
    {
        GiftCardProductId = giftCardProductId;
        Quantity = quantity;
    }

    // Constructor requerido por Protobuf
    private BookingGiftProductQuantity() { }

    [ProtoMember(1)]
    public Guid GiftCardProductId { get; private set; }

    [ProtoMember(2)]
    public decimal Quantity { get; private set; }
}
