/*
 * Models a sub add-on product on a check. It holds the ordered product, quantities, unit, kitchen
 * message, and prices in per-unit and total form, each with and without tax. It also holds
 * discount, status, free amount, position and tax lines. Prices are stored as given, so no total
 * is derived from a unit price here.
 */
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Checks
{
    public class CheckItemSubAddOnProduct
    {
        /// <summary>
        /// Newtonsoft.Json builds the object through this constructor, matching JSON property names
        /// to parameter names without regard to case. A field absent from the JSON arrives as null,
        /// or as the type's default for a non-nullable value.
        /// </summary>
        [JsonConstructor]
        public CheckItemSubAddOnProduct(Guid id, OrderedProduct product, Quantity quantity, Quantity unitQuantity, Unit unit, string kitchenMessage, PricePerUnit productPriceInclTax, PricePerUnit productPriceExclTax, PricePerUnit productMaterialCostExclTax, Money totalPriceInclTax, Money totalPriceExclTax, Money totalMaterialCostExclTax, Money discountAmountInclTax, Money discountAmountExclTax, CheckItemStatuses status, DiscountValue discount, Quantity freeAmount, SortPosition position, List<CheckTax> taxes)
        {
            Id = id;
            Product = product;
            Quantity = quantity;
            UnitQuantity = unitQuantity;
            Unit = unit;
            KitchenMessage = kitchenMessage;
            ProductPriceInclTax = productPriceInclTax;
            ProductPriceExclTax = productPriceExclTax;
            ProductMaterialCostExclTax = productMaterialCostExclTax;
            TotalPriceInclTax = totalPriceInclTax;
            TotalPriceExclTax = totalPriceExclTax;
            TotalMaterialCostExclTax = totalMaterialCostExclTax;
            DiscountAmountInclTax = discountAmountInclTax;
            DiscountAmountExclTax = discountAmountExclTax;
            Status = status;
            Discount = discount;
            FreeAmount = freeAmount;
            Position = position;
            Taxes = taxes;
        }
        /// <summary>
        /// This constructor is not used by Newtonsoft when JsonConstructor is present. Objects
        /// built through it start with Taxes and the other references null.
        /// </summary>
        public CheckItemSubAddOnProduct() { }
        public Guid Id { get; set; }
        public OrderedProduct Product { get; set; }
        public Quantity Quantity { get; set; }
        public Quantity UnitQuantity { get; set; }
        public Unit Unit { get; set; }
        public string KitchenMessage { get; set; }
        public PricePerUnit ProductPriceInclTax { get; set; }
        public PricePerUnit ProductPriceExclTax { get; set; }
        public PricePerUnit ProductMaterialCostExclTax { get; set; }
        public Money TotalPriceInclTax { get; set; }
        public Money TotalPriceExclTax { get; set; }
        public Money TotalMaterialCostExclTax { get; set; }
        public Money DiscountAmountInclTax { get; set; }
        public Money DiscountAmountExclTax { get; set; }
        public CheckItemStatuses Status { get; set; }
        public DiscountValue Discount { get; set; }
        public Quantity FreeAmount { get; set; }
        public SortPosition Position { get; set; }
        /// <summary>
        /// Taxes is the list instance passed in, so changes made through the caller's reference
        /// appear here too.
        /// </summary>
        public List<CheckTax> Taxes { get; set; }
    }
}
