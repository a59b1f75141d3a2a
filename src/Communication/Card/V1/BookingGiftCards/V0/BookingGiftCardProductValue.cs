/*
 * Carries one product line of a product gift card over protobuf: identifiers, display names, the
 * whole quantity granted, and decimal counts of what has been redeemed and what is still
 * available. Callers build it with the public constructor; protobuf-net uses the private
 * parameterless one and fills the private setters when reading.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.BookingGiftCards.V0;

[ProtoContract]
public sealed class BookingGiftCardProductValue
{
    // Constructor principal
    public BookingGiftCardProductValue(
        Guid giftCardProductId,
        Guid productId,
        Guid variantId,
        string name,
        string variantName,
        int quantity,
        decimal redeemedQuantity,
        decimal availableQuantity)
    {
        GiftCardProductId = giftCardProductId;
        ProductId = productId;
        VariantId = variantId;
        Name = name;
        VariantName = variantName;
        Quantity = quantity;
        RedeemedQuantity = redeemedQuantity;
        AvailableQuantity = availableQuantity;
    }

    // Constructor sin parámetros para protobuf
    private BookingGiftCardProductValue() { }

    /// <summary>
    /// The ProtoMember numbers are the wire field numbers; changing or reusing one breaks decoding
    /// against peers that use the current numbers.
    /// </summary>
    [ProtoMember(1)]
    public Guid GiftCardProductId { get; private set; }

    [ProtoMember(2)]
    public Guid ProductId { get; private set; }

    [ProtoMember(3)]
    public Guid VariantId { get; private set; }

    [ProtoMember(4)]
    public string Name { get; private set; }

    [ProtoMember(5)]
    public string VariantName { get; private set; }

    [ProtoMember(6)]
    public int Quantity { get; private set; }

    [ProtoMember(7)]
    public decimal RedeemedQuantity { get; private set; }

    [ProtoMember(8)]
    public decimal AvailableQuantity { get; private set; }
}
