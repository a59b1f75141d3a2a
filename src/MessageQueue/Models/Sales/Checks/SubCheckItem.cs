/*
 * Describes a child line under a check item. It shares all base pricing and tax fields and adds
 * its own status flags, upsell and account links, course placement, modifications and add-on
 * products. Unlike CheckItem it has no payment or ticketing fields and no further sub items, so
 * below it only add-ons can nest. JSON deserializers build it through the full constructor, and
 * the empty constructor serves protobuf-net. The base class registers it under ProtoInclude tag
 * 102.
 */
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using Weltetor.Wildcat.Shared.ValueObjects.Sales;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Checks;

[ProtoContract]
public class SubCheckItem
    : CheckItemBase,
      IMessageQueueDto,
      IVersionableDto
{
    /// <summary>
    /// The first 31 arguments go to the base by position and the rest are set here. UsedAccountId
    /// and UpsellGroupId have private setters, so outside of serializers this constructor is the
    /// only way to give them values.
    /// </summary>
    [JsonConstructor]
    [Newtonsoft.Json.JsonConstructor]
    public SubCheckItem(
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
        bool parentUseBasePrice,
        SubCheckItemStatuses status,
        Guid? usedAccountId,
        Guid? upsellGroupId,
        string? courseName,
        int coursePosition,
        Guid? orderItemId,
        IReadOnlyList<ProductModification> modifications,
        IReadOnlyList<CheckItemAddOnProduct> addOnProducts)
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
        ParentUseBasePrice = parentUseBasePrice;
        Status = status;
        UsedAccountId = usedAccountId;
        UpsellGroupId = upsellGroupId;
        CourseName = courseName;
        CoursePosition = coursePosition;
        OrderItemId = orderItemId;
        Modifications = modifications;
        AddOnProducts = addOnProducts;
    }

    /// <summary>
    /// Leaves both lists null and every optional id null until a serializer or setter fills them.
    /// </summary>
    public SubCheckItem()
        : base() { }

    /// <summary>
    /// Field numbers 32–40 follow the base's 1–31. They are independent of CheckItem's numbering
    /// even where property names match, so CourseName is field 36 here but 40 in CheckItem.
    /// </summary>
    [ProtoMember(32)]
    public bool ParentUseBasePrice { get; set; }

    [ProtoMember(33)]
    public SubCheckItemStatuses Status { get; set; }

    /// <summary>
    /// Derived from Status and not stored, and only Newtonsoft.Json is told to skip these flags.
    /// They combine, so Status = Ticketed | Locked makes both IsTicketed and IsLocked true.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public bool IsIncomplete
    {
        get
        {
            return Status.HasFlag(SubCheckItemStatuses.Incomplete);
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public bool IsForwarded
    {
        get
        {
            return Status.HasFlag(SubCheckItemStatuses.Forwarded);
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public bool IsTicketed
    {
        get
        {
            return Status.HasFlag(SubCheckItemStatuses.Ticketed);
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public bool IsLocked
    {
        get
        {
            return Status.HasFlag(SubCheckItemStatuses.Locked);
        }
    }

    /// <summary>
    /// The setter is private, so after construction only code inside this class, or a serializer
    /// able to use private setters, changes it.
    /// </summary>
    [ProtoMember(34)]
    public Guid? UsedAccountId { get; private set; }

    [ProtoMember(35)]
    public Guid? UpsellGroupId { get; private set; }

    [ProtoMember(36)]
    public string? CourseName { get; set; }

    [ProtoMember(37)]
    public int CoursePosition { get; set; }

    [ProtoMember(38)]
    public Guid? OrderItemId { get; set; }

    [ProtoMember(39)]
    public IReadOnlyList<ProductModification> Modifications { get; set; }

    [ProtoMember(40)]
    public IReadOnlyList<CheckItemAddOnProduct> AddOnProducts { get; set; }

    /// <summary>
    /// Constant 2.0 for this type, lower than the 3.0 that CheckItem and CheckItemAddOnProduct
    /// report.
    /// </summary>
    public Version GetDtoVersion()
    {
        return new Version(2, 0);
    }
}
