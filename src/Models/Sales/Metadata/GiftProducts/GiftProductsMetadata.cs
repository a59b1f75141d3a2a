/*
 * Records the gift products in a checkout as metadata type "GiftProducts". It keeps one line per
 * checkout item, with the order format and localized product and variant names, plus an optional
 * gift card count. The collection of lines is fixed after construction. Each line's OrderItemId
 * can still be set later through SetOrderItemId.
 */
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.Models.Sales.Metadata.GiftProducts;

public class GiftProductsMetadata : IMetadata
{
    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public GiftProductsMetadata(IReadOnlyCollection<GiftProductsMetadataLine>? lines, int? numberOfGiftCards = null)
    {
        // A null collection becomes an empty list, so Lines is never null.
        Lines = lines ?? new List<GiftProductsMetadataLine>();
        NumberOfGiftCards = numberOfGiftCards;
    }

    public IReadOnlyCollection<GiftProductsMetadataLine> Lines { get; }
    public int? NumberOfGiftCards { get; }
    public string GetMetadataType() => "GiftProducts";
}

public class GiftProductsMetadataLine
{
  [Newtonsoft.Json.JsonConstructor]
  [System.Text.Json.Serialization.JsonConstructor]
  public GiftProductsMetadataLine(Guid checkoutItemId, Guid? orderItemId, OrderFormats orderFormat, LocalizedString localizedProductNames, LocalizedString localizedVariantNames)
  {
    CheckoutItemId = checkoutItemId;
    OrderItemId = orderItemId;
    OrderFormat = orderFormat;
    LocalizedProductNames = localizedProductNames;
    LocalizedVariantNames = localizedVariantNames;
  }

  public Guid CheckoutItemId { get; }
  public Guid? OrderItemId { get; private set; }
  public OrderFormats OrderFormat { get; }
  public LocalizedString LocalizedProductNames { get; }
  public LocalizedString LocalizedVariantNames { get; }

  /// <summary>
  /// Takes a non-nullable Guid, so once set this way OrderItemId cannot be cleared back to null.
  /// </summary>
  public void SetOrderItemId(Guid orderItemId)
  {
    OrderItemId = orderItemId;
  }
}
