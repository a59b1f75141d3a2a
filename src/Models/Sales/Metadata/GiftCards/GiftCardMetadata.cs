/*
 * Describes a gift card on a sale and reports metadata type "Giftcard". It holds delivery
 * contacts, sender, QR printing, card number and type, greeting, amount, template and a draft card
 * id. All values are fixed at construction except DraftGiftCardId, which SetDraftGiftCardId can
 * replace later. Both JSON libraries bind through the full constructor. The two short constructors
 * fill only the delivery options or only the card number.
 */
using System.Text.Json.Serialization;
using System.Web;
using Weltetor.Wildcat.Shared.Enums;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.Models.Sales.Metadata.GiftCards;

public class GiftCardMetadata : IMetadata
{
    /// <summary>
    /// Template defaults to null when the argument is omitted.
    /// </summary>
    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public GiftCardMetadata(string id, 
        string email, 
        string sms, 
        string receivedBy,
        string senderEmail,
        string sendingBy, 
        bool printQr, 
        string giftCardNumber, 
        CardNumberTypes giftCardNumberType, 
        string greetingMessage, 
        Guid? draftGiftCardId, 
        decimal? amount, 
        bool externalPurchase,
        GiftCardTemplates? template = null)
    {
        Id = id;
        Email = email;
        Sms = sms;
        ReceivedBy = receivedBy;
        SenderEmail = senderEmail;
        SendingBy = sendingBy;
        PrintQr = printQr;
        GiftCardNumber = giftCardNumber;
        GiftCardNumberType = giftCardNumberType;
        // The greeting is HTML-decoded on the way in, so "Happy birthday &amp; cheers" is stored
        // as "Happy birthday & cheers".
        GreetingMessage = HttpUtility.HtmlDecode(greetingMessage);
        DraftGiftCardId = draftGiftCardId;
        Amount = amount;
        ExternalPurchase = externalPurchase;
        Template = template;
    }

    /// <summary>
    /// Sets only the delivery options; every other property keeps its default, such as null
    /// strings, false ExternalPurchase and null Amount.
    /// </summary>
    public GiftCardMetadata(string email, string sms, bool printQr)
    {
        Email = email;
        Sms = sms;
        PrintQr = printQr;
    }

    /// <summary>
    /// Sets only the card number; all other properties keep their defaults.
    /// </summary>
    public GiftCardMetadata(string giftCardNumber)
    {
        GiftCardNumber = giftCardNumber;
    }

    public string Id { get; }
    public string Email { get; }
    public string Sms { get; }
    public string ReceivedBy { get; }
    public string SenderEmail { get; }
    public string SendingBy { get; }
    public bool PrintQr { get; }
    public string GiftCardNumber { get; }
    public CardNumberTypes GiftCardNumberType { get; }
    public string GreetingMessage { get; }
    public Guid? DraftGiftCardId { get; private set; }
    public decimal? Amount { get; }
    public bool ExternalPurchase { get; }
    public GiftCardTemplates? Template { get; }
    public void SetDraftGiftCardId(Guid? draftGiftCardId)
    {
        DraftGiftCardId = draftGiftCardId;
    }

    public string GetMetadataType()
    {
        return "Giftcard";
    }
}
