/*
 * Describes an add-on product attached to a check item or sub check item. It carries the full set
 * of base pricing and tax fields, plus the add-on group it belongs to, a free amount and a sort
 * position. JSON deserializers build it through the full constructor, while the empty constructor
 * and setters serve protobuf-net and callers. The base class registers it under ProtoInclude tag
 * 101. It holds no nested lists of its own, so it is always a leaf in the item tree.
 */
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using Weltetor.Wildcat.Shared.ValueObjects.Sales;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Checks;

[ProtoContract]
public class CheckItemAddOnProduct
    : CheckItemBase,
      IMessageQueueDto,
      IVersionableDto
{
    /// <summary>
    /// The first 31 arguments are forwarded to the base by position and the last four are stored
    /// here. Because many of them are decimals, a reordered argument compiles and quietly mislabels
    /// an amount.
    /// </summary>
    [JsonConstructor]
    [Newtonsoft.Json.JsonConstructor]
    public CheckItemAddOnProduct(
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
        IReadOnlyList<CheckTax> taxes,
        Guid addOnGroupId,
        string addOnGroupName,
        Quantity freeAmount,
        SortPosition position)
        : base(
            id,
            created,
            modified,
            product,
            quantity,
            unitQuantity,
            unit,
            kitchenMessage,
            discountInfo,
            discount,
            tag,
            pricePresetId,
            productPriceInclTax,
            productPriceExclTax,
            productMaterialCost,
            priceInclTax,
            priceExclTax,
            totalPriceInclTax,
            totalPriceExclTax,
            productPricePerQuantityInclTax,
            totalMaterialCostExclTax,
            discountableAmountInclTax,
            discountAmountInclTax,
            discountAmountExclTax,
            totalDiscountAmountInclTax,
            totalDiscountAmountExclTax,
            modificationPriceInclTax,
            modificationPriceExclTax,
            discountablePriceInclTax,
            totalDiscountablePriceInclTax,
            taxes)
    {
        AddOnGroupId = addOnGroupId;
        AddOnGroupName = addOnGroupName;
        FreeAmount = freeAmount;
        Position = position;
    }

    /// <summary>
    /// AddOnGroupName stays null until set, even though it is declared non-nullable.
    /// </summary>
    public CheckItemAddOnProduct()
        : base() { }

    /// <summary>
    /// Field numbers 32–35 follow the base's 1–31. Renumbering them breaks reading add-on products
    /// already serialized.
    /// </summary>
    [ProtoMember(32)]
    public Guid AddOnGroupId { get; set; }

    [ProtoMember(33)]
    public string AddOnGroupName { get; set; }

    [ProtoMember(34)]
    public Quantity FreeAmount { get; set; }

    [ProtoMember(35)]
    public SortPosition Position { get; set; }

    /// <summary>
    /// Reports the same fixed 3.0 as CheckItem, independent of the instance's data.
    /// </summary>
    public Version GetDtoVersion()
    {
        return new Version(3, 0);
    }
}
