/*
 * Carries one line of an order as a protobuf message: the product, quantities, unit, per-unit and
 * line prices with and without tax, discounts, taxes, modifications, add-ons and refunds. Callers
 * build it through the public constructor, which stores each argument as given. protobuf-net
 * instead builds it through the private parameterless constructor and then fills the properties by
 * field number through their private setters. Items is a list of this same type, so one item can
 * carry child items, and these are serialized inside their parent's message.
 */
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries;

/// <summary>
/// protobuf-net matches each property by its ProtoMember number, not by its name, so those numbers
/// are the wire contract: renumbering or reusing one changes how existing messages and other
/// parties' code read the data.
/// </summary>
[ProtoContract]
public class OrderItemModel
{
    /// <summary>
    /// Does no validation or copying: lists are kept by reference, so later changes to a passed
    /// list show through this object, and a null argument stays null. isPrepaid is the only
    /// optional argument and defaults to false.
    /// </summary>
    public OrderItemModel(
        Guid id,
        ProductModel product,
        decimal quantity,
        decimal unitQuantity,
        decimal? refundedQuantity,
        UnitModel unit,
        PricePerUnitMoney productPriceInclTax,
        PricePerUnitMoney productPriceExclTax,
        PricePerUnitMoney productMaterialCostExclTax,
        Money priceInclTax,
        Money priceExclTax,
        Money totalPriceInclTax,
        Money totalPriceExclTax,
        Money discountAmountInclTax,
        Money discountAmountExclTax,
        Money totalDiscountAmountInclTax,
        Money totalDiscountAmountExclTax,
        List<TaxModel> taxes,
        List<ModificationModel> modifications,
        List<AddOnProductModel> addOnProducts,
        List<OrderItemRefundModel> refunds,
        DiscountInfo discountInfo,
        DiscountValue discount,
        Money refundedAmountInclTax,
        Money refundedAmountExclTax,
        Guid? usedAccountId,
        RefundStatuses? status,
        Money modificationPriceInclTax,
        Money modificationPriceExclTax,
        List<OrderItemModel> items,
        bool isPrepaid = false)
    {
        Id = id;
        Product = product;
        Quantity = quantity;
        UnitQuantity = unitQuantity;
        RefundedQuantity = refundedQuantity;
        Unit = unit;
        ProductPriceInclTax = productPriceInclTax;
        ProductPriceExclTax = productPriceExclTax;
        ProductMaterialCostExclTax = productMaterialCostExclTax;
        PriceInclTax = priceInclTax;
        PriceExclTax = priceExclTax;
        TotalPriceInclTax = totalPriceInclTax;
        TotalPriceExclTax = totalPriceExclTax;
        DiscountAmountInclTax = discountAmountInclTax;
        DiscountAmountExclTax = discountAmountExclTax;
        TotalDiscountAmountInclTax = totalDiscountAmountInclTax;
        TotalDiscountAmountExclTax = totalDiscountAmountExclTax;
        Taxes = taxes;
        Modifications = modifications;
        AddOnProducts = addOnProducts;
        Refunds = refunds;
        DiscountInfo = discountInfo;
        Discount = discount;
        RefundedAmountInclTax = refundedAmountInclTax;
        RefundedAmountExclTax = refundedAmountExclTax;
        UsedAccountId = usedAccountId;
        Status = status;
        ModificationPriceInclTax = modificationPriceInclTax;
        ModificationPriceExclTax = modificationPriceExclTax;
        Items = items;
        IsPrepaid = isPrepaid;
    }

    /// <summary>
    /// Used by protobuf-net when deserializing. Every list starts empty, so a repeated field
    /// missing from the message leaves an empty list rather than null, and code reading a
    /// deserialized item can enumerate the lists without null checks.
    /// </summary>
    private OrderItemModel()
    {
        Taxes = [];
        Modifications = [];
        AddOnProducts = [];
        Refunds = [];
        Items = [];
    }

    [ProtoMember(1)]
    public Guid Id { get; private set; }

    [ProtoMember(2)]
    public ProductModel Product { get; private set; }

    [ProtoMember(3)]
    public decimal Quantity { get; private set; }

    [ProtoMember(4)]
    public decimal UnitQuantity { get; private set; }

    /// <summary>
    /// Nullable, unlike Quantity and UnitQuantity, so an item with no refunded quantity given can
    /// be told apart from one with 0 refunded.
    /// </summary>
    [ProtoMember(5)]
    public decimal? RefundedQuantity { get; private set; }

    [ProtoMember(6)]
    public UnitModel Unit { get; private set; }

    [ProtoMember(7)]
    public PricePerUnitMoney ProductPriceInclTax { get; private set; }

    [ProtoMember(8)]
    public PricePerUnitMoney ProductPriceExclTax { get; private set; }

    [ProtoMember(9)]
    public PricePerUnitMoney ProductMaterialCostExclTax { get; private set; }

    [ProtoMember(10)]
    public Money PriceInclTax { get; private set; }

    [ProtoMember(11)]
    public Money PriceExclTax { get; private set; }

    [ProtoMember(12)]
    public Money TotalPriceInclTax { get; private set; }

    [ProtoMember(13)]
    public Money TotalPriceExclTax { get; private set; }

    [ProtoMember(14)]
    public Money DiscountAmountInclTax { get; private set; }

    [ProtoMember(15)]
    public Money DiscountAmountExclTax { get; private set; }

    [ProtoMember(16)]
    public Money TotalDiscountAmountInclTax { get; private set; }

    [ProtoMember(17)]
    public Money TotalDiscountAmountExclTax { get; private set; }

    [ProtoMember(18)]
    public List<TaxModel> Taxes { get; private set; }

    [ProtoMember(19)]
    public List<ModificationModel> Modifications { get; private set; }

    [ProtoMember(20)]
    public List<AddOnProductModel> AddOnProducts { get; private set; }

    [ProtoMember(21)]
    public List<OrderItemRefundModel> Refunds { get; private set; }

    [ProtoMember(22)]
    public DiscountInfo DiscountInfo { get; private set; }

    [ProtoMember(23)]
    public DiscountValue Discount { get; private set; }

    [ProtoMember(24)]
    public Money RefundedAmountInclTax { get; private set; }

    [ProtoMember(25)]
    public Money RefundedAmountExclTax { get; private set; }

    [ProtoMember(26)]
    public Guid? UsedAccountId { get; private set; }

    /// <summary>
    /// Nullable here, while each OrderItemRefundModel in Refunds has a non-nullable Status, so the
    /// item itself can have no status while every refund entry holds one.
    /// </summary>
    [ProtoMember(27)]
    public RefundStatuses? Status { get; private set; }

    [ProtoMember(28)]
    public Money ModificationPriceInclTax { get; private set; }

    [ProtoMember(29)]
    public Money ModificationPriceExclTax { get; private set; }

    /// <summary>
    /// Child items of the same type, written as field 30 inside the parent's message; each child
    /// can have its own Items in turn.
    /// </summary>
    [ProtoMember(30)]
    public List<OrderItemModel> Items { get; private set; }

    /// <summary>
    /// Field 31 is the highest number used in this class, so a new property needs 32 or above.
    /// Reads false both when not passed to the constructor and when absent from a message.
    /// </summary>
    [ProtoMember(31)]
    public bool IsPrepaid { get; private set; }
}
