/*
 * Pairs a product id with a decimal value as one entry of Discount.Products, set once through the
 * System.Text.Json constructor.
 */
using Weltetor.Wildcat.Shared.Dtos;
using System.Text.Json.Serialization;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Discounts;

public class DiscountProduct : IDto
{
    [JsonConstructor]
    public DiscountProduct(Guid productId, decimal value)
    {
        ProductId = productId;
        Value = value;
    }
    
    public Guid ProductId { get; }
    
    public decimal Value { get; }
}
