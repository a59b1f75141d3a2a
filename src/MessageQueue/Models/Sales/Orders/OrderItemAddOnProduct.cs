/*
 * Holds one add-on product attached to an order item. It records its own product, quantity, unit,
 * prices, discounts, add-on group, free amount, sort position and tax lines. Its primary
 * constructor is Json.NET's chosen constructor, so JSON is read by matching property names to that
 * constructor's parameters. Unlike the refund, fee and item types beside it, it has no protobuf
 * attributes, implements neither DTO interface and reports no version.
 */
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Orders
{
    /// <summary>
    /// Json.NET matches JSON properties to these parameters by name, ignoring case. A parameter
    /// missing from the JSON receives its type's default, so a payload without taxes produces a
    /// null Taxes list.
    /// </summary>
    [method: JsonConstructor]
    public class OrderItemAddOnProduct(
        Guid id,
        OrderedProduct product,
        Quantity quantity,
        Quantity unitQuantity,
        Unit unit,
        Guid? pricePresetId,
        PricePerUnit productPriceInclTax,
        PricePerUnit productPriceExclTax,
        PricePerUnit productMaterialCostExclTax,
        decimal priceInclTax,
        decimal priceExclTax,
        decimal totalPriceInclTax,
        decimal totalPriceExclTax,
        decimal totalMaterialCostExclTax,
        decimal discountAmountInclTax,
        decimal discountAmountExclTax,
        decimal totalDiscountAmountInclTax,
        decimal totalDiscountAmountExclTax,
        decimal productPricePerQuantityInclTax,
        DiscountValue discount,
        DiscountInfo discountInfo,
        Guid addOnGroupId,
        string addOnGroupName,
        Quantity freeAmount,
        SortPosition position,
        List<OrderTax> taxes)
    {
        /// <summary>
        /// Bypasses the JsonConstructor path. It leaves Taxes and AddOnGroupName null, leaves the
        /// value-object properties at their defaults, and sets every number and Guid to zero.
        /// </summary>
        public OrderItemAddOnProduct() : 
            this(
                default,
                default!,
                default!,
                default!,
                default!,
                default,
                default!,
                default!,
                default!,
                default,
                default,
                default,
                default,
                default,
                default,
                default,
                default,
                default,
                default,
                default!,
                default!,
                default,
                default!,
                default!,
                default!,
                default!) { }

        public Guid Id { get; set; } = id;
        public OrderedProduct Product { get; set; } = product;
        public Quantity Quantity { get; set; } = quantity;
        public Quantity UnitQuantity { get; set; } = unitQuantity;
        public Unit Unit { get; set; } = unit;
        public Guid? PricePresetId { get; set; } = pricePresetId;
        public PricePerUnit ProductPriceInclTax { get; set; } = productPriceInclTax;
        public PricePerUnit ProductPriceExclTax { get; set; } = productPriceExclTax;
        public PricePerUnit ProductMaterialCostExclTax { get; set; } = productMaterialCostExclTax;
        public decimal PriceInclTax { get; set; } = priceInclTax;
        public decimal PriceExclTax { get; set; } = priceExclTax;
        public decimal TotalPriceInclTax { get; set; } = totalPriceInclTax;
        public decimal TotalPriceExclTax { get; set; } = totalPriceExclTax;
        public decimal TotalMaterialCostExclTax { get; set; } = totalMaterialCostExclTax;
        public decimal DiscountAmountInclTax { get; set; } = discountAmountInclTax;
        public decimal DiscountAmountExclTax { get; set; } = discountAmountExclTax;
        public decimal TotalDiscountAmountInclTax { get; set; } = totalDiscountAmountInclTax;
        public decimal TotalDiscountAmountExclTax { get; set; } = totalDiscountAmountExclTax;
        public decimal ProductPricePerQuantityInclTax { get; set; } = productPricePerQuantityInclTax;
        public DiscountValue Discount { get; set; } = discount;
        public DiscountInfo DiscountInfo { get; set; } = discountInfo;
        public Guid AddOnGroupId { get; set; } = addOnGroupId;
        public string AddOnGroupName { get; set; } = addOnGroupName;
        public Quantity FreeAmount { get; set; } = freeAmount;
        public SortPosition Position { get; set; } = position;
        public List<OrderTax> Taxes { get; set; } = taxes;
    }
}
