/*
 * Pairs an optional gift card count with a list of GiftCardMetadata recipients; unlike the
 * metadata classes, it does not implement IMetadata.
 */
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Models.Sales.Metadata.GiftCards;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.Models.Sales.Metadata.GiftProducts;

public class GiftProductsRecipients
{
    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public GiftProductsRecipients(int? numberOfGiftCards, List<GiftCardMetadata>? recipients)
    {
        NumberOfGiftCards = numberOfGiftCards;
        // Null becomes an empty list, so Recipients is never null.
        Recipients = recipients ?? new List<GiftCardMetadata>();
    }
    
    public int? NumberOfGiftCards { get; }
    public List<GiftCardMetadata> Recipients { get; }
}
