using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Checks;

/// <summary>
/// The base class for <see cref="CheckItem"/> and its derivatives.
/// </summary>
[ProtoContract]
[ProtoInclude(100, typeof(CheckItem))]
[ProtoInclude(101, typeof(CheckItemAddOnProduct))]
[ProtoInclude(102, typeof(SubCheckItem))]
public abstract class CheckItemBase
{
    /// <summary>
    /// The constructor for (de)serialization.
    /// </summary>
    [JsonConstructor]
    [Newtonsoft.Json.JsonConstructor]
    protected CheckItemBase(
        Guid id,
        DateTime created,
        DateTime modified,
        OrderedProduct product,
        Quantity quantity,
        Quantity unitQuantity,
        Unit unit,
        string? kitchenMessage,
        DiscountInfo discountInfo,
        DiscountValue discount,
        string? tag,
        Guid? pricePresetId,
        PricePerUnit productPriceInclTax,
        PricePerUnit productPriceExclTax,
        PricePerUnit productMaterialCost,
        decimal priceInclTax,
        decimal priceExclTax,
        decimal totalPriceInclTax,
        decimal totalPriceExclTax,
        decimal productPricePerQuantityInclTax,
        decimal totalMaterialCostExclTax,
        decimal discountableAmountInclTax,
        decimal discountAmountInclTax,
        decimal discountAmountExclTax,
        decimal totalDiscountAmountInclTax,
        decimal totalDiscountAmountExclTax,
        decimal modificationPriceInclTax,
        decimal modificationPriceExclTax,
        decimal discountablePriceInclTax,
        decimal totalDiscountablePriceInclTax,
        IReadOnlyList<CheckTax> taxes)
    {
        // Assigned in the same order as the parameter list, so each value maps straight to its
        // property with no change or check.
        Id = id;
        Created = created;
        Modified = modified;
        Product = product;
        Quantity = quantity;
        UnitQuantity = unitQuantity;
        Unit = unit;
        KitchenMessage = kitchenMessage;
        DiscountInfo = discountInfo;
        Discount = discount;
        Tag = tag;
        PricePresetId = pricePresetId;
        ProductPriceInclTax = productPriceInclTax;
        ProductPriceExclTax = productPriceExclTax;
        ProductMaterialCost = productMaterialCost;
        PriceInclTax = priceInclTax;
        PriceExclTax = priceExclTax;
        TotalPriceInclTax = totalPriceInclTax;
        TotalPriceExclTax = totalPriceExclTax;
        ProductPricePerQuantityInclTax = productPricePerQuantityInclTax;
        TotalMaterialCostExclTax = totalMaterialCostExclTax;
        DiscountableAmountInclTax = discountableAmountInclTax;
        DiscountAmountInclTax = discountAmountInclTax;
        DiscountAmountExclTax = discountAmountExclTax;
        TotalDiscountAmountInclTax = totalDiscountAmountInclTax;
        TotalDiscountAmountExclTax = totalDiscountAmountExclTax;
        ModificationPriceInclTax = modificationPriceInclTax;
        ModificationPriceExclTax = modificationPriceExclTax;
        DiscountablePriceInclTax = discountablePriceInclTax;
        TotalDiscountablePriceInclTax = totalDiscountablePriceInclTax;
        Taxes = taxes;
    }

    /// <remarks>Used for (de)serialization.</remarks>
    /// <inheritdoc />
    protected CheckItemBase() { }

    /// <summary>
    /// Tags 1 to 31 belong to the base class and are shared by every subtype. New base fields need
    /// numbers that no subtype uses and that stay below the ProtoInclude numbers 100 to 102.
    /// </summary>
    [ProtoMember(1)]
    public Guid Id { get; set; }

    [ProtoMember(2)]
    public DateTime Created { get; set; }

    [ProtoMember(3)]
    public DateTime Modified { get; set; }

    [ProtoMember(4)]
    public OrderedProduct Product { get; set; }

    [ProtoMember(5)]
    public Quantity Quantity { get; set; }

    /// <summary>
    /// The amount of products ordered for each quantity.
    /// When not defined: <b>1 unit = 1 quantity</b>
    /// When defined: <b>1 unit may or may not represent the actual amount that's selected as the quantity.</b>
    /// <br></br><br></br>
    /// E.g. 1 Heineken ordered, placed in single glasses each holding 30 cl, will represent: <br></br>
    /// <i>Quantity = 1 glass</i> & <i>UnitQuantity = 30 cl</i><br></br><br></br>
    /// In case of a product sold by weight, e.g., 500 grams of jalapenos is ordered, it will represent: <br></br>
    /// <i>Quantity = 500 grams</i> & <i>UnitQuantity = 1 gram</i>
    /// </summary>
    /// <remarks>The quantity can be <b>0</b>.</remarks>
    [ProtoMember(6)]
    public Quantity UnitQuantity { get; set; }

    [ProtoMember(7)]
    public Unit Unit { get; set; }

    /// <summary>
    /// Optional.
    /// </summary>
    [ProtoMember(8)]
    public string? KitchenMessage { get; set; }

    /// <summary>
    /// Optional.
    /// </summary>
    [ProtoMember(9)]
    public DiscountInfo DiscountInfo { get; set; }

    [ProtoMember(10)]
    public DiscountValue Discount { get; set; }

    /// <summary>
    /// One or more tags with which the ordered product can be <b>labeled</b>.
    /// </summary>
    [ProtoMember(11)]
    public string? Tag { get; set; }

    /// <summary>
    /// The unique identifier of the <see cref="PricePreset"/> used when this item was created or priced. Nullable
    /// for backwards compatibility with items created before this field was introduced.
    /// </summary>
    [ProtoMember(12)]
    public Guid? PricePresetId { get; set; }

    /// <summary>
    /// The price is decided based on the <see cref="Quantity">amount ordered</see>.
    /// </summary>
    [ProtoMember(13)]
    public PricePerUnit ProductPriceInclTax { get; set; }

    /// <summary>
    /// The price is decided based on the <see cref="Quantity">amount ordered</see>.
    /// </summary>
    [ProtoMember(14)]
    public PricePerUnit ProductPriceExclTax { get; set; }

    /// <summary>
    /// The price is decided based on the <see cref="Quantity">amount ordered</see>.
    /// </summary>
    [ProtoMember(15)]
    public PricePerUnit ProductMaterialCost { get; set; }

    /// <summary>
    /// None of the price, discount and total fields below is recomputed here. They are carried
    /// exactly as the sender supplied them, so consistency between them depends on the producer.
    /// </summary>
    [ProtoMember(16)]
    public decimal PriceInclTax { get; set; }

    [ProtoMember(17)]
    public decimal PriceExclTax { get; set; }

    [ProtoMember(18)]
    public decimal TotalPriceInclTax { get; set; }

    [ProtoMember(19)]
    public decimal TotalPriceExclTax { get; set; }

    [ProtoMember(20)]
    public decimal ProductPricePerQuantityInclTax { get; set; }

    [ProtoMember(21)]
    public decimal TotalMaterialCostExclTax { get; set; }

    [ProtoMember(22)]
    public decimal DiscountableAmountInclTax { get; set; }

    [ProtoMember(23)]
    public decimal DiscountAmountInclTax { get; set; }

    [ProtoMember(24)]
    public decimal DiscountAmountExclTax { get; set; }

    [ProtoMember(25)]
    public decimal TotalDiscountAmountInclTax { get; set; }

    [ProtoMember(26)]
    public decimal TotalDiscountAmountExclTax { get; set; }

    [ProtoMember(27)]
    public decimal ModificationPriceInclTax { get; set; }

    [ProtoMember(28)]
    public decimal ModificationPriceExclTax { get; set; }

    [ProtoMember(29)]
    public decimal DiscountablePriceInclTax { get; set; }

    [ProtoMember(30)]
    public decimal TotalDiscountablePriceInclTax { get; set; }

    /// <summary>
    /// Null when no taxes were sent to the parameterless constructor, and empty when an empty list
    /// was given.
    /// </summary>
    [ProtoMember(31)]
    public IReadOnlyList<CheckTax> Taxes { get; set; }
}
