/*
 * Carries the sender, delivery and greeting settings for a gift card sale together with its list
 * of cards, exposed through IMetadata under a fixed type tag. Every value arrives through the JSON
 * constructor, and only PrintQr can change afterwards, through SetPrintQr.
 */
using Newtonsoft.Json;
using System.Web;

namespace Weltetor.Wildcat.Shared.Models.Sales.Metadata.GiftCards.V2;

public class GiftCardMetadataV2 : IMetadata
{
    [JsonConstructor]
    public GiftCardMetadataV2(
        string senderEmail,
        string sendingBy,
        bool printQr,
        string greetingMessage,
        bool externalPurchase,
        List<GiftCard> giftCards)
    {
        SenderEmail = senderEmail;
        SendingBy = sendingBy;
        PrintQr = printQr;
        // Entities are decoded on every construction, including deserialization, so "&amp;amp;"
        // stored once becomes "&amp;" on the next load.
        GreetingMessage = HttpUtility.HtmlDecode(greetingMessage);
        ExternalPurchase = externalPurchase;
        // The list is stored by reference, so changes the caller later makes to it show up here.
        GiftCards = giftCards;
    }

    public List<GiftCard> GiftCards { get; }
    public string SenderEmail { get; }
    public string SendingBy { get; }
    public bool PrintQr { get; private set; }
    public string GreetingMessage { get; }
    public bool ExternalPurchase { get; }

    public void SetPrintQr(bool printQr) => PrintQr = printQr;

    public string GetMetadataType() => "GiftcardV2";
}
