/*
 * Defines a checkout line item and the modifications applied to it as message contracts.
 * CheckoutItem carries the ordered product, quantities, per-unit prices, totals with and without
 * tax, the discount, and lists of modifications, add-on products and taxes. Each
 * CheckoutItemProductModification records one changed, replaced or grouped component with its
 * costs and quantities. Both types are built from JSON through their public constructors and from
 * protobuf through private parameterless ones. The modifications travel nested inside the item
 * under tag 21.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Checkouts;

[ProtoContract]
public class CheckoutItem : IMessageQueueDto
{
    /// <summary>
    /// Parameter order differs from tag order: addOnProducts comes before taxes here, while the
    /// properties give Taxes tag 22 and AddOnProducts tag 23. Reordering parameters leaves the wire
    /// format alone, but renaming one breaks the JSON name matching.
    /// </summary>
    [JsonConstructor]
    public CheckoutItem(
        Guid id,
        DateTime created,
        DateTime modified,
        Guid? parentId,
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
        Guid? upsellGroupId,
        string? note,
        List<CheckoutItemProductModification> modifications,
        List<CheckoutItemSubAddOnProduct> addOnProducts,
        List<CheckoutTax> taxes
    )
    {
        Id = id;
        Created = created;
        Modified = modified;
        ParentId = parentId;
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
        UpsellGroupId = upsellGroupId;
        Note = note;
        Modifications = modifications;
        AddOnProducts = addOnProducts;
        Taxes = taxes;
    }

    // ReSharper disable once UnusedMember.Local
    private CheckoutItem()
    {
    }

    [ProtoMember(1)] public Guid Id { get; set; }
    [ProtoMember(2)] public DateTime Created { get; set; }
    [ProtoMember(3)] public DateTime Modified { get; set; }
    /// <summary>
    /// ParentId is optional; a null value is omitted from the protobuf output and read back as
    /// null.
    /// </summary>
    [ProtoMember(4)] public Guid? ParentId { get; set; }
    [ProtoMember(5)] public OrderedProduct Product { get; set; }
    [ProtoMember(6)] public bool AutoAccept { get; set; }
    [ProtoMember(7)] public Quantity Quantity { get; set; }
    [ProtoMember(8)] public Quantity UnitQuantity { get; set; }
    [ProtoMember(9)] public Unit Unit { get; set; }
    [ProtoMember(10)] public PricePerUnit ProductPriceInclTax { get; set; }
    [ProtoMember(11)] public PricePerUnit ProductPriceExclTax { get; set; }
    [ProtoMember(12)] public PricePerUnit ProductMaterialCostExclTax { get; set; }
    /// <summary>
    /// The totals and discount amounts are stored as sent. Nothing in this class computes them from
    /// the per-unit prices, the quantity or the discount.
    /// </summary>
    [ProtoMember(13)] public decimal TotalPriceInclTax { get; set; }
    [ProtoMember(14)] public decimal TotalPriceExclTax { get; set; }
    [ProtoMember(15)] public decimal TotalMaterialCostExclTax { get; set; }
    [ProtoMember(16)] public decimal DiscountAmountInclTax { get; set; }
    [ProtoMember(17)] public decimal DiscountAmountExclTax { get; set; }
    [ProtoMember(18)] public DiscountValue Discount { get; set; }
    [ProtoMember(19)] public Guid? UpsellGroupId { get; set; }
    [ProtoMember(20)] public string? Note { get; set; }
    [ProtoMember(21)] public List<CheckoutItemProductModification> Modifications { get; set; }
    /// <summary>
    /// Taxes uses tag 22 and AddOnProducts uses tag 23. Swapping these numbers would make stored
    /// messages be read into the other list.
    /// </summary>
    [ProtoMember(22)] public List<CheckoutTax> Taxes { get; set; }
    [ProtoMember(23)] public List<CheckoutItemSubAddOnProduct> AddOnProducts { get; set; }

    /// <summary>
    /// 2.0 Initial version, Includes Free amount.
    /// </summary>
    public Version GetDtoVersion()
    {
        // Returns a fixed 2.0 on every call.
        return new Version(2, 0);
    }
}

/// <summary>
/// JSON and protobuf type for one change made to an item, such as a swapped
/// ingredient.
/// </summary>
[ProtoContract]
public class CheckoutItemProductModification
{
    /// <summary>
    /// JSON builds this through this constructor; protobuf uses the private parameterless constructor.
    /// </summary>
    [JsonConstructor]
    public CheckoutItemProductModification(
        Guid? itemId,
        string itemName,
        Guid? replacementId,
        string replacementName,
        Guid? groupId,
        string groupName,
        decimal cost,
        decimal materialCost,
        decimal totalCost,
        decimal totalMaterialCost,
        Quantity quantity,
        Quantity freeAmount,
        string modificationValue,
        SortPosition position
    )
    {
        // Every value is assigned unchanged. No check ties TotalCost to Cost and Quantity or
        // limits FreeAmount, so any relation between them comes from whoever builds the object.
        ItemId = itemId;
        ItemName = itemName;
        ReplacementId = replacementId;
        ReplacementName = replacementName;
        GroupId = groupId;
        GroupName = groupName;
        Cost = cost;
        MaterialCost = materialCost;
        TotalCost = totalCost;
        TotalMaterialCost = totalMaterialCost;
        Quantity = quantity;
        FreeAmount = freeAmount;
        ModificationValue = modificationValue;
        Position = position;
    }

    // ReSharper disable once UnusedMember.Local
    private CheckoutItemProductModification()
    {
    }

    /// <summary>
    /// This type has no GetDtoVersion and does not implement IMessageQueueDto, so it carries no
    /// version of its own.
    /// </summary>
    [ProtoMember(1)] public Guid? ItemId { get; set; }
    [ProtoMember(2)] public string ItemName { get; set; }
    [ProtoMember(3)] public Guid? ReplacementId { get; set; }
    [ProtoMember(4)] public string ReplacementName { get; set; }
    [ProtoMember(5)] public Guid? GroupId { get; set; }
    [ProtoMember(6)] public string GroupName { get; set; }
    [ProtoMember(7)] public decimal Cost { get; set; }
    [ProtoMember(8)] public decimal MaterialCost { get; set; }
    [ProtoMember(9)] public decimal TotalCost { get; set; }
    [ProtoMember(10)] public decimal TotalMaterialCost { get; set; }
    [ProtoMember(11)] public Quantity Quantity { get; set; }
    [ProtoMember(12)] public Quantity FreeAmount { get; set; }
    [ProtoMember(13)] public string ModificationValue { get; set; }
    /// <summary>
    /// Tags 1 to 14 here are numbered separately from CheckoutItem's, since each contract type has
    /// its own field-number space.
    /// </summary>
    [ProtoMember(14)] public SortPosition Position { get; set; }
}
