/*
 * Describes one order line as a protobuf-net message. It holds the product, quantities and unit,
 * unit and total prices with and without tax, material cost, discounts, refund amounts, ticketing
 * data and tax lines. Items nests further OrderItem instances, so the contract is recursive and
 * serialization walks the whole tree of child items. Modifications, AddOnProducts and Refunds
 * carry the other types from this folder. The primary constructor sets each property once, and the
 * parameterless constructor gives the deserializer an empty object to fill through the setters.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Orders
{
    [ProtoContract]
    public class OrderItem(
        Guid id,
        OrderedProduct product,
        Quantity quantity,
        Quantity unitQuantity,
        Quantity refundedQuantity,
        Unit unit,
        Guid? pricePresetId,
        PricePerUnit productPriceInclTax,
        PricePerUnit productPriceExclTax,
        decimal productPricePerQuantityInclTax,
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
        decimal refundedAmountInclTax,
        decimal refundedAmountExclTax,
        DiscountInfo discountInfo,
        DiscountValue discount,
        DateTime? ticketedAt,
        Guid? ticketedTenantUserId,
        DateTime soldAt,
        decimal modificationPriceInclTax,
        decimal modificationPriceExclTax,
        Guid? parentItemId,
        Guid? upsellGroupId,
        Guid? usedAccountId,
        RefundStatuses? status,
        List<OrderItem> items,
        List<OrderTax> taxes,
        List<OrderItemProductModification> modifications,
        List<OrderItemAddOnProduct> addOnProducts,
        List<OrderItemRefund> refunds,
        DateTime sourceModified,
        bool isPrepaid = false) : IMessageQueueDto, IVersionableDto
    {
        // Supplies 39 defaults and leaves isPrepaid at its optional false, so an item built this
        // way is not prepaid. Its five lists start null and must be assigned before use.
        public OrderItem() : this(
            default,
            default!,
            default!,
            default!,
            default!,
            default!,
            default,
            default!,
            default!,
            default,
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
            default,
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
            default!,
            default!,
            default!,
            default!,
            default!,
            default) { }

        // Tags run 1 to 40 in property order, not constructor order. For example, PricePresetId is
        // the seventh parameter but tag 33, and Status is tag 31. A new property needs tag 41 or
        // higher.
        [ProtoMember(1)] public Guid Id { get; set; } = id;
        [ProtoMember(2)] public OrderedProduct Product { get; set; } = product;
        [ProtoMember(3)] public Quantity Quantity { get; set; } = quantity;
        [ProtoMember(4)] public Quantity UnitQuantity { get; set; } = unitQuantity;
        [ProtoMember(5)] public Quantity RefundedQuantity { get; set; } = refundedQuantity;
        [ProtoMember(6)] public Unit Unit { get; set; } = unit;
        [ProtoMember(7)] public PricePerUnit ProductPriceInclTax { get; set; } = productPriceInclTax;
        [ProtoMember(8)] public PricePerUnit ProductPriceExclTax { get; set; } = productPriceExclTax;
        [ProtoMember(9)] public decimal ProductPricePerQuantityInclTax { get; set; } = productPricePerQuantityInclTax;
        [ProtoMember(10)] public PricePerUnit ProductMaterialCostExclTax { get; set; } = productMaterialCostExclTax;
        [ProtoMember(11)] public decimal PriceInclTax { get; set; } = priceInclTax;
        [ProtoMember(12)] public decimal PriceExclTax { get; set; } = priceExclTax;
        [ProtoMember(13)] public decimal TotalPriceInclTax { get; set; } = totalPriceInclTax;
        [ProtoMember(14)] public decimal TotalPriceExclTax { get; set; } = totalPriceExclTax;
        [ProtoMember(15)] public decimal TotalMaterialCostExclTax { get; set; } = totalMaterialCostExclTax;
        [ProtoMember(16)] public decimal DiscountAmountInclTax { get; set; } = discountAmountInclTax;
        [ProtoMember(17)] public decimal DiscountAmountExclTax { get; set; } = discountAmountExclTax;
        [ProtoMember(18)] public decimal TotalDiscountAmountInclTax { get; set; } = totalDiscountAmountInclTax;
        [ProtoMember(19)] public decimal TotalDiscountAmountExclTax { get; set; } = totalDiscountAmountExclTax;
        [ProtoMember(20)] public decimal RefundedAmountInclTax { get; set; } = refundedAmountInclTax;
        [ProtoMember(21)] public decimal RefundedAmountExclTax { get; set; } = refundedAmountExclTax;
        [ProtoMember(22)] public DiscountInfo DiscountInfo { get; set; } = discountInfo;
        [ProtoMember(23)] public DiscountValue Discount { get; set; } = discount;
        [ProtoMember(24)] public DateTime? TicketedAt { get; set; } = ticketedAt;
        [ProtoMember(25)] public Guid? TicketedTenantUserId { get; set; } = ticketedTenantUserId;
        [ProtoMember(26)] public DateTime SoldAt { get; set; } = soldAt;
        [ProtoMember(27)] public Guid? ParentItemId { get; set; } = parentItemId;
        [ProtoMember(28)] public List<OrderTax> Taxes { get; set; } = taxes;
        [ProtoMember(29)] public List<OrderItemProductModification> Modifications { get; set; } = modifications;
        [ProtoMember(30)] public List<OrderItemRefund> Refunds { get; set; } = refunds;
        [ProtoMember(31)] public RefundStatuses? Status { get; set; } = status;
        // The child items are the same type as their parent and must form a tree, not a cycle,
        // because protobuf-net writes nested members by value and descends into each child in
        // turn.
        [ProtoMember(32)] public List<OrderItem> Items { get; set; } = items;
        [ProtoMember(33)] public Guid? PricePresetId { get; set; } = pricePresetId;
        [ProtoMember(34)] public Guid? UpsellGroupId { get; set; } = upsellGroupId;
        [ProtoMember(35)] public decimal ModificationPriceInclTax { get; set; } = modificationPriceInclTax;
        [ProtoMember(36)] public decimal ModificationPriceExclTax { get; set; } = modificationPriceExclTax;
        [ProtoMember(37)] public Guid? UsedAccountId { get; set; } = usedAccountId;
        [ProtoMember(38)] public List<OrderItemAddOnProduct> AddOnProducts { get; set; } = addOnProducts;
        [ProtoMember(39)] public DateTime SourceModified { get; set; } = sourceModified;
        // isPrepaid is optional in the constructor, so a call that stops after sourceModified
        // yields false. When tag 40 is absent from a message, the property keeps false.
        [ProtoMember(40)] public bool IsPrepaid { get; set; } = isPrepaid;

        // Returns the constant 3.1. Each class in this folder reports its own version, whatever
        // version the containing message reports.
        public Version GetDtoVersion()
        {
            return new Version(3, 1);
        }
    }
}
