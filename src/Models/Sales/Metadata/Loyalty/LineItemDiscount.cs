/*
 * Tracks a loyalty discount on one sale line item: the sale line item id, the loyalty line item
 * type, a discount value and an order line item id that can be set later. The value can be raised,
 * lowered or replaced in place.
 */
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Models.Sales.Metadata.Loyalty;

public class LineItemDiscount
{
    public LineItemDiscount(string saleLineItemId, decimal discountValue, LoyaltyLineItemTypes loyaltyLineItemType)
    {
        SaleLineItemId = saleLineItemId;
        DiscountValue = discountValue;
        LoyaltyLineItemType = loyaltyLineItemType;
    }

    /// <summary>
    /// Runs the three-argument constructor first and then sets the order line item id, which that
    /// constructor leaves null.
    /// </summary>
    [Newtonsoft.Json.JsonConstructor]
    public LineItemDiscount(string saleLineItemId, decimal discountValue, LoyaltyLineItemTypes loyaltyLineItemType, string orderLineItemId) 
        : this(saleLineItemId, discountValue, loyaltyLineItemType)
    {
        OrderLineItemId = orderLineItemId;
    }

    public string SaleLineItemId { get; }
    public decimal DiscountValue { get; private set; }
    public LoyaltyLineItemTypes LoyaltyLineItemType { get; }
    public string OrderLineItemId { get; private set; }

    public void SetOrderLineItemId(string orderLineItemId)
    {
        OrderLineItemId = orderLineItemId;
    }

    /// <summary>
    /// All four fields must match. string.Equals lets two null order line item ids count as equal.
    /// </summary>
    public override bool Equals(object? obj)
    {
        return obj is LineItemDiscount lineItemDiscount && lineItemDiscount.SaleLineItemId.Equals(SaleLineItemId) &&
            lineItemDiscount.DiscountValue.Equals(DiscountValue) &&
            lineItemDiscount.LoyaltyLineItemType.Equals(LoyaltyLineItemType) &&
            string.Equals(lineItemDiscount.OrderLineItemId, OrderLineItemId);
    }

    /// <summary>
    /// Increase and decrease shift the value by a delta with no bound. For example, 5 after
    /// IncreaseDiscountValue(2) is 7, and after DecreaseDiscountValue(10) it is -3.
    /// </summary>
    public void IncreaseDiscountValue(decimal value)
    {
        DiscountValue += value;   
    }

    public void DecreaseDiscountValue(decimal value)
    {
        DiscountValue -= value;
    }

    public void SetDiscountValue(decimal value)
    {
        DiscountValue = value;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
}
