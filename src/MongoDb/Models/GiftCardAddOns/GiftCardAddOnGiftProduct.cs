/*
 * Describes one gift product offered by a gift card add-on: a product and variant pair, its order
 * format, localized product and variant names, and an int position. Both serializers'
 * JsonConstructor attributes point at the same constructor. Unlike the other models here, it
 * implements no interface.
 */
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.GiftCardAddOns
{
    public class GiftCardAddOnGiftProduct
    {
        [JsonConstructor]
        [System.Text.Json.Serialization.JsonConstructor]
        public GiftCardAddOnGiftProduct(Guid productId,
                                        Guid variantId,
                                        OrderFormats orderFormat,
                                        LocalizedString localizedProductNames,
                                        LocalizedString localizedVariantNames,
                                        int position)
        {
            ProductId = productId;
            VariantId = variantId;
            OrderFormat = orderFormat;
            LocalizedProductNames = localizedProductNames;
            LocalizedVariantNames = localizedVariantNames;
            Position = position;
        }
        
        public Guid ProductId { get; }
        
        public Guid VariantId { get; }
        
        public OrderFormats OrderFormat { get; }
        
        public LocalizedString LocalizedProductNames { get; }

        public LocalizedString LocalizedVariantNames { get; }
        
        /// <summary>
        /// A plain int, unlike Fee's SortPosition value, and no range check is applied.
        /// </summary>
        public int Position { get; }
    }
}
