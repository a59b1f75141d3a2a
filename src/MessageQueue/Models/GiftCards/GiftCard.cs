/*
 * Defines the gift card message sent over the queue as protobuf tags 1 to 12, reported as version
 * 1.3. It carries the card number and number type, the sale date and optional expiry date, the
 * original amount and remaining balance, the tenant and selling outlet, and the card type.
 */
using Weltetor.Wildcat.Card.Domain.Models.GiftCards;
using ProtoBuf;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.GiftCards;

[ProtoContract]
public class GiftCard : IMessageQueueDto
{
    /// <summary>
    /// The type argument is optional and defaults to GiftCardTypes.Value, so a call with eleven
    /// arguments builds a value card. The parameterless constructor instead leaves Type at the
    /// enum's zero member.
    /// </summary>
    public GiftCard(Guid id,
                    DateTime created,
                    DateTime modified,
                    string giftCardNumber,
                    CardNumberTypes giftCardNumberType,
                    DateTime soldDate,
                    DateTime? expiryDate,
                    Money amount,
                    Money balance,
                    Guid tenantId,
                    Guid soldOutletId,
                    GiftCardTypes type = GiftCardTypes.Value)
    {
        Id = id;
        Created = created;
        Modified = modified;
        GiftCardNumber = giftCardNumber;
        GiftCardNumberType = giftCardNumberType;
        SoldDate = soldDate;
        ExpiryDate = expiryDate;
        // Amount and Balance are set independently, and the constructor does not check that
        // Balance stays within Amount.
        Amount = amount;
        Balance = balance;
        TenantId = tenantId;
        SoldOutletId = soldOutletId;
        Type = type;
    }

    [ProtoMember(1)]
    public Guid Id { get; set; }

    [ProtoMember(2)]
    public DateTime Created { get; set; }

    [ProtoMember(3)]
    public DateTime Modified { get; set; }

    [ProtoMember(4)]
    public string GiftCardNumber { get; set; }


    [ProtoMember(5)]
    public CardNumberTypes GiftCardNumberType { get; set; }

    /// <summary>
    /// Datum då kortet såldes
    /// </summary>
    [ProtoMember(6)]
    public DateTime SoldDate { get; set; }

    /// <summary>
    /// Datum då kortet gått ut
    /// </summary>
    [ProtoMember(7)]
    public DateTime? ExpiryDate { get; set; }

    /// <summary>
    /// Ursprungligt belopp
    /// </summary>
    [ProtoMember(8)]
    public Money Amount { get; set; }

    /// <summary>
    /// Disponibelt restsaldo
    /// </summary>
    [ProtoMember(9)]
    public Money Balance { get; set; }

    [ProtoMember(10)]
    public Guid TenantId { get; set; }

    [ProtoMember(11)]
    public Guid SoldOutletId { get; set; }

    [ProtoMember(12)]
    public GiftCardTypes Type { get; set; }

    public GiftCard()
    {
    }

    /// <summary>
    /// Returns 1.3 for every instance.
    /// </summary>
    public Version GetDtoVersion() => new(1, 3);
}
