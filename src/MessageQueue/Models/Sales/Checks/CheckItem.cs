/*
 * Carries one check line over the message queue. The shared quantity, pricing, discount and tax
 * fields come from CheckItemBase, and this class adds payment, status, ticketing, upsell, account
 * and course data plus nested modifications, sub items and add-on products. JSON deserializers
 * build it through the full constructor, marked for both System.Text.Json and Newtonsoft.Json. The
 * empty constructor plus property setters serves callers and protobuf-net. Status is a flag set
 * read through the Is* helpers, and GetDtoVersion reports a fixed 3.0 for every instance.
 */
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using Weltetor.Wildcat.Shared.ValueObjects.Sales;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Checks;

[ProtoContract]
public class CheckItem
    : CheckItemBase,
      IMessageQueueDto,
      IVersionableDto
{
    /// <summary>
    /// The first 31 arguments go to the base constructor by position and the rest are stored here.
    /// Many of them share the decimal type, so swapping two compiles without error and silently
    /// puts an amount in the wrong property. JSON binds the parameters by name, so renaming one
    /// also breaks deserialization of that field.
    /// </summary>
    [JsonConstructor]
    [Newtonsoft.Json.JsonConstructor]
    public CheckItem(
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
        Guid? checkPaymentId,
        DateTime? paidAt,
        CheckItemStatuses status,
        DateTime? ticketedAt,
        Guid? ticketedTenantUserId,
        Guid? upsellGroupId,
        bool isPrepaid,
        Guid? usedAccountId,
        string? courseName,
        int coursePosition,
        Guid? orderItemId,
        IReadOnlyList<ProductModification> modifications,
        IReadOnlyList<SubCheckItem> subItems,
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
        CheckPaymentId = checkPaymentId;
        PaidAt = paidAt;
        Status = status;
        TicketedAt = ticketedAt;
        TicketedTenantUserId = ticketedTenantUserId;
        UpsellGroupId = upsellGroupId;
        IsPrepaid = isPrepaid;
        UsedAccountId = usedAccountId;
        CourseName = courseName;
        CoursePosition = coursePosition;
        OrderItemId = orderItemId;
        // The lists are stored as given, so a null argument leaves the property null rather than
        // empty.
        Modifications = modifications;
        SubItems = subItems;
        AddOnProducts = addOnProducts;
    }

    /// <summary>
    /// Leaves every property at its default until a serializer or caller sets it, including
    /// Modifications, SubItems and AddOnProducts as null.
    /// </summary>
    public CheckItem()
        : base() { }

    /// <summary>
    /// These field numbers continue after the base class's 1–31. Changing any of them stops
    /// messages already serialized with the old numbers from being read back correctly.
    /// </summary>
    [ProtoMember(32)]
    public Guid? CheckPaymentId { get; set; }

    [ProtoMember(33)]
    public DateTime? PaidAt { get; set; }

    [ProtoMember(34)]
    public CheckItemStatuses Status { get; set; }

    /// <summary>
    /// Derived from Status rather than stored: both JSON serializers skip it and it has no
    /// ProtoMember, so only Status is sent. Flags combine, so Status = Forwarded | Locked makes
    /// IsForwarded and IsLocked true and IsTicketed false.
    /// </summary>
    [JsonIgnore]
    [Newtonsoft.Json.JsonIgnore]
    public bool IsForwarded
    {
        get
        {
            return Status.HasFlag(CheckItemStatuses.Forwarded);
        }
    }

    [JsonIgnore]
    [Newtonsoft.Json.JsonIgnore]
    public bool IsTicketed
    {
        get
        {
            return Status.HasFlag(CheckItemStatuses.Ticketed);
        }
    }

    [JsonIgnore]
    [Newtonsoft.Json.JsonIgnore]
    public bool IsLocked
    {
        get
        {
            return Status.HasFlag(CheckItemStatuses.Locked);
        }
    }

    [JsonIgnore]
    [Newtonsoft.Json.JsonIgnore]
    public bool IsIncomplete
    {
        get
        {
            return Status.HasFlag(CheckItemStatuses.Incomplete);
        }
    }

    [ProtoMember(35)]
    public DateTime? TicketedAt { get; set; }

    [ProtoMember(36)]
    public Guid? TicketedTenantUserId { get; set; }

    [ProtoMember(37)]
    public Guid? UpsellGroupId { get; set; }

    [ProtoMember(38)]
    public bool IsPrepaid { get; set; }

    [ProtoMember(39)]
    public Guid? UsedAccountId { get; set; }

    [ProtoMember(40)]
    public string? CourseName { get; set; }

    [ProtoMember(41)]
    public int CoursePosition { get; set; }

    [ProtoMember(42)]
    public Guid? OrderItemId { get; set; }

    [ProtoMember(43)]
    public IReadOnlyList<ProductModification> Modifications { get; set; }

    /// <summary>
    /// A check item can hold SubCheckItem children, but SubCheckItem has no sub-item list of its
    /// own, so this nesting is one level deep. Each child can still carry its own add-on products.
    /// </summary>
    [ProtoMember(44)]
    public IReadOnlyList<SubCheckItem> SubItems { get; set; }

    [ProtoMember(45)]
    public IReadOnlyList<CheckItemAddOnProduct> AddOnProducts { get; set; }

    /// <summary>
    /// The version is constant for the type, not derived from the data: every CheckItem reports
    /// 3.0, while SubCheckItem reports 2.0.
    /// </summary>
    public Version GetDtoVersion()
    {
        return new Version(3, 0);
    }
}
