/*
 * Describes the evaluated state of a gift card returned by the value read: Money balances, the
 * original expiry, the evaluation time, restored amounts and, for product cards, product lines.
 * Outside code cannot change it; AsProductGiftCard returns a product-card copy instead.
 */
using Weltetor.Wildcat.Card.Domain.Models.GiftCards;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.BookingGiftCards.V0;

[ProtoContract]
public sealed class BookingGiftCardValueResponse
{
    // Constructor principal
    public BookingGiftCardValueResponse(
        Guid giftCardId,
        Guid tenantId,
        string giftCardNumber,
        DateTime? originalExpiryDate,
        Money accountingBalance,
        Money originalRemainingBalance,
        Money availableBalance,
        DateTime evaluatedOn,
        List<RestoredGiftCardValue> restoredValues)
    {
        GiftCardId = giftCardId;
        TenantId = tenantId;
        GiftCardNumber = giftCardNumber;
        OriginalExpiryDate = originalExpiryDate;
        AccountingBalance = accountingBalance;
        OriginalRemainingBalance = originalRemainingBalance;
        AvailableBalance = availableBalance;
        EvaluatedOn = evaluatedOn;
        RestoredValues = restoredValues;
        // The public constructor never sets GiftCardType, so it keeps the enum's default value;
        // only AsProductGiftCard sets it to Product.
        Products = new List<BookingGiftCardProductValue>();
    }

    // Constructor especial para serialización Protobuf
    private BookingGiftCardValueResponse()
    {
        // Starting with empty lists means a message with no restored values or products
        // deserializes to empty lists, not null, since protobuf writes nothing for an empty
        // repeated field.
        RestoredValues = new List<RestoredGiftCardValue>();
        Products = new List<BookingGiftCardProductValue>();
    }

    [ProtoMember(1)]
    public Guid GiftCardId { get; private set; }

    [ProtoMember(2)]
    public Guid TenantId { get; private set; }

    [ProtoMember(3)]
    public string GiftCardNumber { get; private set; }

    /// <summary>
    /// These DateTime members use protobuf-net's default date encoding, not the WellKnown timestamp
    /// seen on other contracts, so peers must decode them that way.
    /// </summary>
    [ProtoMember(4)]
    public DateTime? OriginalExpiryDate { get; private set; }

    [ProtoMember(5)]
    public Money AccountingBalance { get; private set; }

    [ProtoMember(6)]
    public Money OriginalRemainingBalance { get; private set; }

    [ProtoMember(7)]
    public Money AvailableBalance { get; private set; }

    [ProtoMember(8)]
    public DateTime EvaluatedOn { get; private set; }

    [ProtoMember(9)]
    public List<RestoredGiftCardValue> RestoredValues { get; private set; }

    [ProtoMember(10)]
    public GiftCardTypes GiftCardType { get; private set; }

    [ProtoMember(11)]
    public List<BookingGiftCardProductValue> Products { get; private set; }

    /// <summary>
    /// Retorna una nueva instancia como tarjeta de productos
    /// con los productos asignados.
    /// </summary>
    public BookingGiftCardValueResponse AsProductGiftCard(List<BookingGiftCardProductValue> products)
    {
        // Copies the scalar fields and passes the same RestoredValues list, so both instances
        // share it; the initializer then replaces the constructor's empty Products, turning null
        // into an empty list.
        return new BookingGiftCardValueResponse(
            GiftCardId,
            TenantId,
            GiftCardNumber,
            OriginalExpiryDate,
            AccountingBalance,
            OriginalRemainingBalance,
            AvailableBalance,
            EvaluatedOn,
            RestoredValues
        )
        {
            GiftCardType = GiftCardTypes.Product,
            Products = products ?? new List<BookingGiftCardProductValue>()
        };
    }
}
