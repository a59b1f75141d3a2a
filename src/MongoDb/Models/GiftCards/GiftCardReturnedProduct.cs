/*
 * Immutable record of a returned gift card product: the product id, a decimal quantity and the
 * date it stays valid until; both JSON libraries bind its constructor.
 */
namespace Weltetor.Wildcat.Shared.MongoDb.Models.GiftCards;

using System.Text.Json.Serialization;


public class GiftCardReturnedProduct
{
    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public GiftCardReturnedProduct(Guid giftCardProductId, decimal quantity, DateTime validUntil)
    {
        GiftCardProductId = giftCardProductId;
        Quantity = quantity;
        ValidUntil = validUntil;
    }

    public Guid GiftCardProductId { get; }

    public decimal Quantity { get; }

    public DateTime ValidUntil { get; }
}
