/*
 * Gift card as returned by the detail and draft-update calls. It holds the id, tenant, number and
 * number type, sold and expiry dates, amount and balance, share key, selling outlet and tax id, as
 * protobuf-net fields 1 to 11. Number type, both dates, sold outlet and tax id are nullable, so
 * they may be absent. IsExpired is the only method.
 */
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.GiftCards.V0;

[ProtoContract]
public class GiftCardModel
{
    public GiftCardModel(Guid id,
        Guid tenantId,
        string giftCardNumber,
        CardNumberTypes? giftCardNumberType,
        DateTime? soldDate,
        DateTime? expiryDate,
        Money amount,
        Money balance,
        string giftCardShareKey,
        Guid? soldOutletId,
        Guid? taxId)
    {
        Id = id;
        TenantId = tenantId;
        GiftCardNumber = giftCardNumber;
        GiftCardNumberType = giftCardNumberType;
        SoldDate = soldDate;
        ExpiryDate = expiryDate;
        Amount = amount;
        Balance = balance;
        GiftCardShareKey = giftCardShareKey;
        SoldOutletId = soldOutletId;
        TaxId = taxId;
    }

    private GiftCardModel()
    {
    }

    [ProtoMember(1)]
    public Guid Id { get; private set; }

    [ProtoMember(2)]
    public Guid TenantId { get; private set; }

    [ProtoMember(3)]
    public string GiftCardNumber { get; private set; }

    [ProtoMember(4)]
    public CardNumberTypes? GiftCardNumberType { get; private set; }

    [ProtoMember(5)]
    public DateTime? SoldDate { get; private set; }

    [ProtoMember(6)]
    public DateTime? ExpiryDate { get; private set; }

    [ProtoMember(7)]
    public Money Amount { get; private set; }

    [ProtoMember(8)]
    public Money Balance { get; private set; }

    [ProtoMember(9)]
    public string GiftCardShareKey { get; private set; }

    [ProtoMember(10)]
    public Guid? SoldOutletId { get; private set; }

    [ProtoMember(11)]
    public Guid? TaxId { get; private set; }

    /// <summary>
    /// Returns false when ExpiryDate is null, so a card without an expiry date never counts as
    /// expired. Otherwise it compares only the date part of ExpiryDate with today's date, obtained
    /// by passing the current UTC time through ConvertFromUtc with the outlet's time zone id.
    /// </summary>
    public bool IsExpired(string outletTimeZoneId)
    {
        // The comparison is strict. A card whose expiry date is day D is not expired on day D in
        // the outlet's zone, and counts as expired from day D+1.
        return ExpiryDate.HasValue && ExpiryDate.Value.Date < DateTime.UtcNow.ConvertFromUtc(outletTimeZoneId).Date;
    }
}
