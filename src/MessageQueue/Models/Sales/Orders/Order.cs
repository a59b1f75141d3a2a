/*
 * Defines the order message sent over the message queue as a protobuf-net contract. It holds
 * identifiers, timestamps, money totals and nested customer, company, location and service-time
 * values. It also holds lists of items, fees, payments, metadata and per-tax amounts, plus a
 * Guid-keyed map of refund values. The primary constructor sets each property once. The
 * parameterless constructor gives a serializer an empty instance to fill through the setters.
 * Items and fees use the sibling OrderItem and OrderFee types, so changing either changes the
 * shape of this message.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects.Sales.Orders;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Orders
{
    /// <summary>
    /// Each property's ProtoMember number, not its name or its constructor position, identifies it
    /// on the wire. Numbers 1 to 45 are all taken here, so a new property needs 46 or higher.
    /// Renumbering an existing property breaks reading of messages written before the change.
    /// </summary>
    [ProtoContract]
    public class Order(
        Guid id,
        Guid outletId,
        DateTime created,
        DateTime modified,
        OrderFormats orderFormat,
        OrderTypes orderType,
        CurrencyCode currency,
        CustomerInfo customer,
        RefundStatuses status,
        DateTime? refundedAt,
        decimal totalAmount,
        decimal totalAmountPlusTip,
        decimal taxAmount,
        decimal subtotalInclTax,
        decimal subtotalExclTax,
        decimal subtotalDiscountInclTax,
        decimal subTotalDiscountExclTax,
        decimal feeAmountInclTax,
        decimal feeAmountExclTax,
        decimal refundedAmount,
        Guid? discountId,
        string? discountName,
        DiscountValue? discountValue,
        SalesLocationInfo salesLocation,
        Guid saleSourceId,
        OrderCreatedFromTypes fromType,
        DateTime fromTypeCreated,
        Guid? createdCheckTenantUserId,
        Guid? closedCheckTenantUserId,
        Guid? createdCheckClientId,
        Guid? closedCheckClientId,
        DateTime soldAt,
        int? guestCount,
        Incremental incremental,
        CompanyInfo company,
        ServiceTime serviceTime,
        Guid? voucherBasisId,
        Guid? parentOrderId,
        Guid? guestGroupId,
        List<AmountWithTaxRate> amountPerTax,
        List<OrderItem> items,
        List<OrderFee> fees,
        List<OrderMetadata> metadata,
        List<OrderPayment> payments,
        Dictionary<Guid, OrderRefundValues> refundValues) : IMessageQueueDto, IVersionableDto
    {
        // Passes default for every parameter. Guids, dates, decimals and enums start at their zero
        // values, and the lists and the dictionary start null, so code that builds an Order this
        // way must assign them before adding entries. The default! forms only silence nullability
        // warnings and create no objects.
        public Order() : this(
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
            default,
            default,
            default,
            default,
            default,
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
            default!,
            default!,
            default!,
            default,
            default,
            default,
            default!,
            default!,
            default!,
            default!,
            default!,
            default!) { }

        [ProtoMember(1)] public Guid Id { get; set; } = id;

        [ProtoMember(2)] public Guid OutletId { get; set; } = outletId;

        [ProtoMember(3)] public DateTime Created { get; set; } = created;

        [ProtoMember(4)] public DateTime Modified { get; set; } = modified;

        [ProtoMember(5)]
        public OrderFormats OrderFormat { get; set; } = orderFormat;

        [ProtoMember(6)] public OrderTypes OrderType { get; set; } = orderType;

        [ProtoMember(7)] public CurrencyCode Currency { get; set; } = currency;

        [ProtoMember(8)] public CustomerInfo Customer { get; set; } = customer;

        [ProtoMember(9)] public RefundStatuses Status { get; set; } = status;

        [ProtoMember(10)] public DateTime? RefundedAt { get; set; } = refundedAt;

        // protobuf-net writes decimals in its own decimal layout rather than as a native protobuf
        // scalar, so any reader of these messages must understand that layout.
        [ProtoMember(11)] public decimal TotalAmount { get; set; } = totalAmount;

        [ProtoMember(12)]
        public decimal TotalAmountPlusTip { get; set; } = totalAmountPlusTip;

        [ProtoMember(13)] public decimal TaxAmount { get; set; } = taxAmount;

        // AmountPerTax is the fortieth constructor parameter but carries tag 14. Tag order and
        // parameter order are independent: reordering parameters affects only positional callers,
        // while changing a tag changes the wire format.
        [ProtoMember(14)]
        public List<AmountWithTaxRate> AmountPerTax { get; set; } = amountPerTax;

        [ProtoMember(15)]
        public decimal SubtotalInclTax { get; set; } = subtotalInclTax;

        [ProtoMember(16)]
        public decimal SubtotalExclTax { get; set; } = subtotalExclTax;

        [ProtoMember(17)]
        public decimal SubtotalDiscountInclTax { get; set; } = subtotalDiscountInclTax;

        [ProtoMember(18)]
        public decimal SubTotalDiscountExclTax { get; set; } = subTotalDiscountExclTax;

        [ProtoMember(19)]
        public decimal FeeAmountInclTax { get; set; } = feeAmountInclTax;

        [ProtoMember(20)]
        public decimal FeeAmountExclTax { get; set; } = feeAmountExclTax;

        [ProtoMember(21)]
        public decimal RefundedAmount { get; set; } = refundedAmount;

        // DiscountId, DiscountName and DiscountValue are all nullable, so an order can be sent
        // with none of them set. They are separate properties, and nothing in this class keeps
        // them consistent with each other.
        [ProtoMember(22)] public Guid? DiscountId { get; set; } = discountId;

        [ProtoMember(23)] public string? DiscountName { get; set; } = discountName;

        [ProtoMember(24)]
        public DiscountValue? DiscountValue { get; set; } = discountValue;

        [ProtoMember(25)]
        public SalesLocationInfo SalesLocation { get; set; } = salesLocation;

        [ProtoMember(26)]
        public Guid SaleSourceId { get; set; } = saleSourceId;

        [ProtoMember(27)]
        public OrderCreatedFromTypes FromType { get; set; } = fromType;

        [ProtoMember(28)]
        public DateTime FromTypeCreated { get; set; } = fromTypeCreated;

        [ProtoMember(29)]
        public Guid? CreatedCheckTenantUserId { get; set; } = createdCheckTenantUserId;

        [ProtoMember(30)]
        public Guid? ClosedCheckTenantUserId { get; set; } = closedCheckTenantUserId;

        [ProtoMember(31)]
        public Guid? CreatedCheckClientId { get; set; } = createdCheckClientId;

        [ProtoMember(32)]
        public Guid? ClosedCheckClientId { get; set; } = closedCheckClientId;

        [ProtoMember(33)]
        public DateTime SoldAt { get; set; } = soldAt;

        [ProtoMember(34)]
        public List<OrderPayment> Payments { get; set; } = payments;

        [ProtoMember(35)]
        public List<OrderItem> Items { get; set; } = items;

        [ProtoMember(36)]
        public List<OrderFee> Fees { get; set; } = fees;

        [ProtoMember(37)]
        public List<OrderMetadata> Metadata { get; set; } = metadata;

        [ProtoMember(38)]
        public int? GuestCount { get; set; } = guestCount;

        // protobuf-net writes this as a repeated list of Guid key and value entries. Like the
        // lists, it is null after the parameterless constructor until it is assigned or
        // deserialized.
        [ProtoMember(39)]
        public Dictionary<Guid, OrderRefundValues> RefundValues { get; set; } = refundValues;

        [ProtoMember(40)]
        public Incremental Incremental { get; set; } = incremental;

        [ProtoMember(41)]
        public CompanyInfo Company { get; set; } = company;

        [ProtoMember(42)]
        public ServiceTime ServiceTime { get; set; } = serviceTime;

        [ProtoMember(43)]
        public Guid? VoucherBasisId { get; set; } = voucherBasisId;

        [ProtoMember(44)]
        public Guid? ParentOrderId { get; set; } = parentOrderId;

        [ProtoMember(45)]
        public Guid? GuestGroupId { get; set; } = guestGroupId;

        // Returns the constant 3.1 whatever the instance holds. This is separate from the versions
        // reported by the nested OrderItem (3.1) and OrderFee (3.0).
        public Version GetDtoVersion()
        {
            return new Version(3, 1);
        }
    }
}
