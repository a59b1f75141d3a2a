/*
 * Models a sub add-on product on an order line. It holds the ordered product, quantities and unit,
 * and an optional price preset. Prices come in four forms: per unit, per line, per quantity and
 * total, each with and without tax where given. It also holds discount amounts, a discount value
 * and info, an optional refund status, the owning add-on group, free amount, position and tax
 * lines. Every value is stored as supplied.
 */
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Orders
{
    public class OrderItemSubAddOnProduct
    {
        /// <summary>
        /// Newtonsoft.Json uses this constructor and binds JSON fields to its 27 parameters by
        /// name, ignoring case.
        /// </summary>
        [JsonConstructor]
        public OrderItemSubAddOnProduct(Guid id, OrderedProduct product, Quantity quantity, Quantity unitQuantity, Unit unit, Guid? pricePresetId, PricePerUnit productPriceInclTax, PricePerUnit productPriceExclTax, PricePerUnit productMaterialCostExclTax, Money priceInclTax, Money priceExclTax, Money totalPriceInclTax, Money totalPriceExclTax, Money totalMaterialCostExclTax, Money discountAmountInclTax, Money discountAmountExclTax, Money totalDiscountAmountInclTax, Money totalDiscountAmountExclTax, Money productPricePerQuantityInclTax, RefundStatuses? status, DiscountValue discount, DiscountInfo discountInfo, Guid addOnGroupId, string addOnGroupName, Quantity freeAmount, SortPosition position, List<OrderTax> taxes)
        {
            Id = id;
            Product = product;
            Quantity = quantity;
            UnitQuantity = unitQuantity;
            Unit = unit;
            // A null PricePresetId marks a line with no price preset.
            PricePresetId = pricePresetId;
            ProductPriceInclTax = productPriceInclTax;
            ProductPriceExclTax = productPriceExclTax;
            ProductMaterialCostExclTax = productMaterialCostExclTax;
            PriceInclTax = priceInclTax;
            PriceExclTax = priceExclTax;
            TotalPriceInclTax = totalPriceInclTax;
            TotalPriceExclTax = totalPriceExclTax;
            TotalMaterialCostExclTax = totalMaterialCostExclTax;
            DiscountAmountInclTax = discountAmountInclTax;
            DiscountAmountExclTax = discountAmountExclTax;
            TotalDiscountAmountInclTax = totalDiscountAmountInclTax;
            TotalDiscountAmountExclTax = totalDiscountAmountExclTax;
            ProductPricePerQuantityInclTax = productPricePerQuantityInclTax;
            // Status is a nullable RefundStatuses, so null stands for no refund state.
            Status = status;
            Discount = discount;
            DiscountInfo = discountInfo;
            // AddOnGroupId is a non-nullable Guid, so JSON that omits it yields Guid.Empty rather
            // than null.
            AddOnGroupId = addOnGroupId;
            AddOnGroupName = addOnGroupName;
            FreeAmount = freeAmount;
            Position = position;
            Taxes = taxes;
        }

        /// <summary>
        /// This constructor is used by code that fills the properties afterwards. Every reference
        /// property starts null, including Taxes and Product.
        /// </summary>
        public OrderItemSubAddOnProduct()
        {
             
        }
        public Guid Id { get; set; }
        public OrderedProduct Product { get; set; }
        public Quantity Quantity { get; set; }
        public Quantity UnitQuantity { get; set; }
        public Unit Unit { get; set; }

        public Guid? PricePresetId { get; set; }
        public PricePerUnit ProductPriceInclTax { get; set; }
        public PricePerUnit ProductPriceExclTax { get; set; }
        public PricePerUnit ProductMaterialCostExclTax { get; set; }
        /// <summary>
        /// The PriceInclTax and PriceExclTax amounts sit alongside the Total and
        /// ProductPricePerQuantity amounts. This class does not check that they agree with one
        /// another.
        /// </summary>
        public Money PriceInclTax { get; set; }
        public Money PriceExclTax { get; set; }
        public Money TotalPriceInclTax { get; set; }
        public Money TotalPriceExclTax { get; set; }
        public Money TotalMaterialCostExclTax { get; set; }

        public Money DiscountAmountInclTax { get; set; }
        public Money DiscountAmountExclTax { get; set; }
        public Money TotalDiscountAmountInclTax { get; set; }
        public Money TotalDiscountAmountExclTax { get; set; }
        public Money ProductPricePerQuantityInclTax { get; set; }
        public RefundStatuses? Status { get; set; }
        public DiscountValue Discount { get; set; }
        public DiscountInfo DiscountInfo { get; set; }
        public Guid AddOnGroupId { get; set; }
        public string AddOnGroupName { get; set; }
        public Quantity FreeAmount { get; set; }
        public SortPosition Position { get; set; }
        public List<OrderTax> Taxes { get; set; }
    }
}
