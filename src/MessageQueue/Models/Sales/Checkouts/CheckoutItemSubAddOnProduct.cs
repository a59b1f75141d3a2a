/*
 * Describes an add-on product attached to a checkout item. It carries much the same product,
 * quantity, price, discount and tax fields as CheckoutItem, plus a free amount and a sort
 * position. It has no parent id, upsell group or nested modifications. JSON fills it through the
 * public constructor and protobuf-net through the private one.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Checkouts;

[ProtoContract]
public class CheckoutItemSubAddOnProduct : IMessageQueueDto
{
    /// <summary>
    /// Unlike CheckoutItem, the parameter order here follows the tag order exactly, ending with
    /// taxes at tag 21. The blank line inside the parameter list has no effect.
    /// </summary>
    [JsonConstructor]
    public CheckoutItemSubAddOnProduct(
        Guid id,
        DateTime created,
        DateTime modified,
        OrderedProduct product,
        bool autoAccept,
        Quantity quantity,
        Quantity unitQuantity,
        Unit unit,
        PricePerUnit productPriceInclTax,
        PricePerUnit productPriceExclTax,
        PricePerUnit productMaterialCostExclTax,
        decimal totalPriceInclTax,
        decimal totalPriceExclTax,
        decimal totalMaterialCostExclTax,
        decimal discountAmountInclTax,
        decimal discountAmountExclTax,
        DiscountValue discount,
        string? note,
        Quantity freeAmount,
        SortPosition position,

        List<CheckoutTax> taxes
    )
    {
        Id = id;
        Created = created;
        Modified = modified;
        Product = product;
        AutoAccept = autoAccept;
        Quantity = quantity;
        UnitQuantity = unitQuantity;
        Unit = unit;
        ProductPriceInclTax = productPriceInclTax;
        ProductPriceExclTax = productPriceExclTax;
        ProductMaterialCostExclTax = productMaterialCostExclTax;
        TotalPriceInclTax = totalPriceInclTax;
        TotalPriceExclTax = totalPriceExclTax;
        TotalMaterialCostExclTax = totalMaterialCostExclTax;
        DiscountAmountInclTax = discountAmountInclTax;
        DiscountAmountExclTax = discountAmountExclTax;
        Discount = discount;
        Note = note;
        FreeAmount = freeAmount;
        Position = position;
        Taxes = taxes;
    }

    // ReSharper disable once UnusedMember.Local
    private CheckoutItemSubAddOnProduct()
    {
    }

    /// <summary>
    /// From Product onwards these tags are one lower than CheckoutItem's, because this type has no
    /// ParentId. For example, Product is 4 here and 5 there, so the bytes of one contract would be
    /// misread as the other.
    /// </summary>
    [ProtoMember(1)] public Guid Id { get; set; }
    [ProtoMember(2)] public DateTime Created { get; set; }
    [ProtoMember(3)] public DateTime Modified { get; set; }
    [ProtoMember(4)] public OrderedProduct Product { get; set; }
    [ProtoMember(5)] public bool AutoAccept { get; set; }
    [ProtoMember(6)] public Quantity Quantity { get; set; }
    [ProtoMember(7)] public Quantity UnitQuantity { get; set; }
    [ProtoMember(8)] public Unit Unit { get; set; }
    [ProtoMember(9)] public PricePerUnit ProductPriceInclTax { get; set; }
    [ProtoMember(10)] public PricePerUnit ProductPriceExclTax { get; set; }
    [ProtoMember(11)] public PricePerUnit ProductMaterialCostExclTax { get; set; }
    [ProtoMember(12)] public decimal TotalPriceInclTax { get; set; }
    [ProtoMember(13)] public decimal TotalPriceExclTax { get; set; }
    [ProtoMember(14)] public decimal TotalMaterialCostExclTax { get; set; }
    [ProtoMember(15)] public decimal DiscountAmountInclTax { get; set; }
    [ProtoMember(16)] public decimal DiscountAmountExclTax { get; set; }
    [ProtoMember(17)] public DiscountValue Discount { get; set; }
    [ProtoMember(18)] public string? Note { get; set; }
    /// <summary>
    /// FreeAmount and Position are stored as sent; nothing here checks FreeAmount against Quantity.
    /// </summary>
    [ProtoMember(19)] public Quantity FreeAmount { get; set; }
    [ProtoMember(20)] public SortPosition Position { get; set; }
    [ProtoMember(21)] public List<CheckoutTax> Taxes { get; set; }

    /// <summary>
    /// 2.0 Initial version.
    /// </summary>
    public Version GetDtoVersion()
    {
        // Returns a fixed 2.0 on every call.
        return new Version(2, 0);
    }
}
