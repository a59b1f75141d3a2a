/*
 * Represents a single card entry within version-two gift card sale metadata. The attributed
 * constructor fills every property when Newtonsoft.Json deserializes. The two shorter constructors
 * set only the contact details or only the card number, leaving other properties null and the type
 * at its enum default. Only the draft identifier can change afterwards.
 */
using Weltetor.Wildcat.Shared.Enums;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.Models.Sales.Metadata.GiftCards.V2;

public class GiftCard
{
    /// <summary>
    /// Newtonsoft.Json binds JSON properties to these parameters by name when deserializing.
    /// </summary>
    [JsonConstructor]
    public GiftCard(
        string id,
        string giftCardNumber,
        CardNumberTypes giftCardNumberType,
        Guid? draftGiftCardId,
        decimal? amount,
        string receivedBy,
        string email,
        string sms)
    {
        Id = id;
        GiftCardNumber = giftCardNumber;
        GiftCardNumberType = giftCardNumberType;
        DraftGiftCardId = draftGiftCardId;
        Amount = amount;
        ReceivedBy = receivedBy;
        Email = email;
        Sms = sms;
    }

    public GiftCard(string email, string sms)
    {
        Email = email;
        Sms = sms;
    }
    public GiftCard(string giftCardNumber) => GiftCardNumber = giftCardNumber;

    public string Id { get; }
    public string GiftCardNumber { get; }
    public CardNumberTypes GiftCardNumberType { get; }
    public Guid? DraftGiftCardId { get; private set; }
    public decimal? Amount { get; }
    public string ReceivedBy { get; }
    public string Email { get; }
    public string Sms { get; }

    public void SetDraftGiftCardId(Guid? draftGiftCardId) => DraftGiftCardId = draftGiftCardId;
}
