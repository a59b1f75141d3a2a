using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.Models.Sales.Metadata.GiftProducts;

/// <summary>
/// Used for GiftCardBulkProducts where multiple gift cards with the same recipient details are created 
/// from the same ICheckGiftCard as part of the bulk checkout. 
///
/// Our checkout item contains the product ID, but as the gift card is created previously we cannot assign the
/// gift card ID as part of the checkout metadata. We can hold the gift card ID and a mapping to the checkout item
/// using this metadata class.
/// </summary>
public class ProductGiftCardMetadata : IMetadata
{
    /// <summary>
    /// Both serializers use this constructor. A null items list becomes empty.
    /// </summary>
    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public ProductGiftCardMetadata(IReadOnlyCollection<ProductGiftCardMetadataItem>? items)
    {
        Items = items ?? new List<ProductGiftCardMetadataItem>();
    }
    public IReadOnlyCollection<ProductGiftCardMetadataItem> Items { get; }
    public string GetMetadataType() => "ProductGiftCard";
}

/// <summary>
/// Each item maps one order item to an already created gift card and the gift card product it came
/// from.
/// </summary>
public class ProductGiftCardMetadataItem
{
    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public ProductGiftCardMetadataItem(Guid orderItemId, Guid giftCardId, Guid giftCardProductId)
    {
        OrderItemId = orderItemId;
        GiftCardId = giftCardId;
        GiftCardProductId = giftCardProductId;
    }

    public Guid OrderItemId { get; }
    public Guid GiftCardId { get; }
    public Guid GiftCardProductId { get; }
}
