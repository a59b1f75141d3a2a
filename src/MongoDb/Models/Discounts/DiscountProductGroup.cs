/*
 * Has the same shape as DiscountProduct but is keyed by product group, as one entry of
 * Discount.ProductGroups set through the System.Text.Json constructor.
 */
using Weltetor.Wildcat.Shared.Dtos;
using System.Text.Json.Serialization;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Discounts;

public class DiscountProductGroup : IDto
{
    [JsonConstructor]
    public DiscountProductGroup(Guid productGroupId, decimal value)
    {
        ProductGroupId = productGroupId;
        Value = value;
    }
    
    public Guid ProductGroupId { get; }
    
    public decimal Value { get; }
}
