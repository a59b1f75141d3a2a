/*
 * Describes a whole sales order for query results as a protobuf message: timestamps, status,
 * customer and delivery, totals and subtotals with and without tax, discounts, location and
 * channel, check and ticket numbers, and the order's payments, items, fees, metadata and
 * attendees. Items reuses OrderItemModel, so each item, with its own nested items and refunds, is
 * serialized inside the order. The public constructor stores every argument as given, while
 * protobuf-net uses the private constructor and the private setters to rebuild an order from its
 * field numbers.
 */
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using Weltetor.Wildcat.Shared.ValueObjects.Sales.Orders;
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries;

/// <summary>
/// Field numbers 1 to 56 are each used once, in declaration order; protobuf-net matches fields by
/// these numbers, so a property may be renamed or moved but must keep its number, and a new
/// property takes 57 or above.
/// </summary>
[ProtoContract]
public class OrderModel
{
    /// <summary>
    /// Takes 55 arguments for 56 serialized properties; it checks and copies nothing, so passed
    /// lists are shared with the caller and null arguments stay null. It has no parameter for
    /// RefundValues, which therefore stays null on an order built here.
    /// </summary>
    public OrderModel(
        Guid id,
        DateTime created,
        DateTime modified,
        OrderFormats orderFormats,
        RefundStatuses status,
        DateTime? refundedAt,
        CustomerModel customer,
        DeliveryModel delivery,
        Money totalAmount,
        Money totalAmountPlusTip,
        Money taxAmount,
        List<MoneyWithTaxRate> amountPerTax,
        Money subtotalInclTax,
        Money subtotalExclTax,
        Money subtotalDiscountInclTax,
        Money subtotalDiscountExclTax,
        Money feeAmountInclTax,
        Money feeAmountExclTax,
        DiscountInfo discount,
        DiscountValue discountValue,
        SalesLocationInfoModel salesLocation,
        Guid saleSourceId,
        OrderCreatedFromTypes fromType,
        DateTime fromTypeCreated,
        Guid? checkId,
        Guid? createdCheckTenantUserId,
        Guid? closedCheckTenantUserId,
        Guid? createdCheckClientId,
        Guid? closedCheckClientId,
        DateTime? ticketedAt,
        DateTime soldAt,
        List<PaymentModel> payments,
        List<OrderItemModel> items,
        List<FeeModel> fees,
        Guid? voucherBasisId,
        long? ticketNumber,
        long? customTicketNumber,
        string customName,
        int timesReceiptPrinted,
        long? serialNumber,
        long? referenceNumber,
        long? refundSerialNumber,
        DateTime? checkoutAuthorizedAt,
        ServiceTimeModel serviceTime,
        DateTime? ticketClosedAt,
        CompanyModel company,
        SalesChannelModel salesChannel,
        List<OrderMetadataModel> metadata,
        List<PreOrderAttendeeDetailsModel> attendees,
        string note,
        int? guestCount,
        Money refundedAmount,
        Guid? parentOrderId,
        OrderTypes orderType,
        string currency)
    {
        Id = id;
        Created = created;
        Modified = modified;
        OrderFormats = orderFormats;
        Status = status;
        RefundedAt = refundedAt;
        Customer = customer;
        Delivery = delivery;
        TotalAmount = totalAmount;
        TotalAmountPlusTip = totalAmountPlusTip;
        TaxAmount = taxAmount;
        AmountPerTax = amountPerTax;
        SubtotalInclTax = subtotalInclTax;
        SubtotalExclTax = subtotalExclTax;
        SubtotalDiscountInclTax = subtotalDiscountInclTax;
        SubtotalDiscountExclTax = subtotalDiscountExclTax;
        FeeAmountInclTax = feeAmountInclTax;
        FeeAmountExclTax = feeAmountExclTax;
        Discount = discount;
        DiscountValue = discountValue;
        SalesLocation = salesLocation;
        SaleSourceId = saleSourceId;
        FromType = fromType;
        FromTypeCreated = fromTypeCreated;
        CheckId = checkId;
        CreatedCheckTenantUserId = createdCheckTenantUserId;
        ClosedCheckTenantUserId = closedCheckTenantUserId;
        CreatedCheckClientId = createdCheckClientId;
        ClosedCheckClientId = closedCheckClientId;
        TicketedAt = ticketedAt;
        SoldAt = soldAt;
        Payments = payments;
        Items = items;
        Fees = fees;
        VoucherBasisId = voucherBasisId;
        TicketNumber = ticketNumber;
        CustomTicketNumber = customTicketNumber;
        CustomName = customName;
        TimesReceiptPrinted = timesReceiptPrinted;
        SerialNumber = serialNumber;
        ReferenceNumber = referenceNumber;
        RefundSerialNumber = refundSerialNumber;
        CheckoutAuthorizedAt = checkoutAuthorizedAt;
        ServiceTime = serviceTime;
        TicketClosedAt = ticketClosedAt;
        Company = company;
        SalesChannel = salesChannel;
        Metadata = metadata;
        Attendees = attendees;
        Note = note;
        GuestCount = guestCount;
        RefundedAmount = refundedAmount;
        ParentOrderId = parentOrderId;
        OrderType = orderType;
        Currency = currency;
    }

    /// <summary>
    /// Used by protobuf-net; it starts all six lists and the RefundValues dictionary empty, so
    /// fields absent from a message leave empty collections instead of null.
    /// </summary>
    private OrderModel()
    {
        AmountPerTax = [];
        Payments = [];
        Items = [];
        Fees = [];
        Metadata = [];
        Attendees = [];
        RefundValues = [];
    }

    [ProtoMember(1)]
    public Guid Id { get; private set; }

    [ProtoMember(2)]
    public DateTime Created { get; private set; }

    [ProtoMember(3)]
    public DateTime Modified { get; private set; }

    /// <summary>
    /// Enum properties travel as their numeric values, so changing the numbers behind OrderFormats,
    /// RefundStatuses, OrderCreatedFromTypes or OrderTypes changes what stored and exchanged orders
    /// mean.
    /// </summary>
    [ProtoMember(4)]
    public OrderFormats OrderFormats { get; private set; }

    [ProtoMember(5)]
    public RefundStatuses Status { get; private set; }

    /// <summary>
    /// This, TicketedAt, CheckoutAuthorizedAt and TicketClosedAt are nullable and can be absent,
    /// while Created, Modified, FromTypeCreated and SoldAt are plain DateTime and read
    /// DateTime.MinValue when never set.
    /// </summary>
    [ProtoMember(6)]
    public DateTime? RefundedAt { get; private set; }

    [ProtoMember(7)]
    public CustomerModel Customer { get; private set; }

    [ProtoMember(8)]
    public DeliveryModel Delivery { get; private set; }

    [ProtoMember(9)]
    public Money TotalAmount { get; private set; }

    [ProtoMember(10)]
    public Money TotalAmountPlusTip { get; private set; }

    [ProtoMember(11)]
    public Money TaxAmount { get; private set; }

    /// <summary>
    /// Stored as sent; nothing in this class relates these entries to TaxAmount.
    /// </summary>
    [ProtoMember(12)]
    public List<MoneyWithTaxRate> AmountPerTax { get; private set; }

    [ProtoMember(13)]
    public Money SubtotalInclTax { get; private set; }

    [ProtoMember(14)]
    public Money SubtotalExclTax { get; private set; }

    [ProtoMember(15)]
    public Money SubtotalDiscountInclTax { get; private set; }

    [ProtoMember(16)]
    public Money SubtotalDiscountExclTax { get; private set; }

    [ProtoMember(17)]
    public Money FeeAmountInclTax { get; private set; }

    [ProtoMember(18)]
    public Money FeeAmountExclTax { get; private set; }

    [ProtoMember(19)]
    public DiscountInfo Discount { get; private set; }

    [ProtoMember(20)]
    public DiscountValue DiscountValue { get; private set; }

    [ProtoMember(21)]
    public SalesLocationInfoModel SalesLocation { get; private set; }

    [ProtoMember(22)]
    public Guid SaleSourceId { get; private set; }

    [ProtoMember(23)]
    public OrderCreatedFromTypes FromType { get; private set; }

    [ProtoMember(24)]
    public DateTime FromTypeCreated { get; private set; }

    /// <summary>
    /// This and the four Created and Closed ids that follow are nullable, so an order sent without
    /// them carries null rather than Guid.Empty.
    /// </summary>
    [ProtoMember(25)]
    public Guid? CheckId { get; private set; }

    [ProtoMember(26)]
    public Guid? CreatedCheckTenantUserId { get; private set; }

    [ProtoMember(27)]
    public Guid? ClosedCheckTenantUserId { get; private set; }

    [ProtoMember(28)]
    public Guid? CreatedCheckClientId { get; private set; }

    [ProtoMember(29)]
    public Guid? ClosedCheckClientId { get; private set; }

    [ProtoMember(30)]
    public DateTime? TicketedAt { get; private set; }

    [ProtoMember(31)]
    public DateTime SoldAt { get; private set; }

    [ProtoMember(32)]
    public List<PaymentModel> Payments { get; private set; }

    [ProtoMember(33)]
    public List<OrderItemModel> Items { get; private set; }

    [ProtoMember(34)]
    public List<FeeModel> Fees { get; private set; }

    [ProtoMember(35)]
    public Guid? VoucherBasisId { get; private set; }

    [ProtoMember(36)]
    public long? TicketNumber { get; private set; }

    [ProtoMember(37)]
    public long? CustomTicketNumber { get; private set; }

    [ProtoMember(38)]
    public string CustomName { get; private set; }

    /// <summary>
    /// Plain int, so a count of zero and a field absent from the message both read 0.
    /// </summary>
    [ProtoMember(39)]
    public int TimesReceiptPrinted { get; private set; }

    [ProtoMember(40)]
    public long? SerialNumber { get; private set; }

    [ProtoMember(41)]
    public long? ReferenceNumber { get; private set; }

    [ProtoMember(42)]
    public long? RefundSerialNumber { get; private set; }

    [ProtoMember(43)]
    public DateTime? CheckoutAuthorizedAt { get; private set; }

    [ProtoMember(44)]
    public ServiceTimeModel ServiceTime { get; private set; }

    [ProtoMember(45)]
    public DateTime? TicketClosedAt { get; private set; }

    [ProtoMember(46)]
    public CompanyModel Company { get; private set; }

    [ProtoMember(47)]
    public SalesChannelModel SalesChannel { get; private set; }

    [ProtoMember(48)]
    public List<OrderMetadataModel> Metadata { get; private set; }

    [ProtoMember(49)]
    public List<PreOrderAttendeeDetailsModel> Attendees { get; private set; }

    [ProtoMember(50)]
    public string Note { get; private set; }

    /// <summary>
    /// Nullable, so an unknown guest count stays null instead of reading 0.
    /// </summary>
    [ProtoMember(51)]
    public int? GuestCount { get; private set; }

    [ProtoMember(52)]
    public Money RefundedAmount { get; private set; }

    /// <summary>
    /// Written as a protobuf map of key and value entries. Only deserialization fills it; with no
    /// entries in the message it stays the empty dictionary made by the private constructor.
    /// </summary>
    [ProtoMember(53)]
    public Dictionary<Guid, OrderRefundValues> RefundValues { get; private set; }

    [ProtoMember(54)]
    public Guid? ParentOrderId { get; private set; }

    [ProtoMember(55)]
    public OrderTypes OrderType { get; private set; }

    /// <summary>
    /// Free text with no format check here; as field 56 it holds the highest number in use.
    /// </summary>
    [ProtoMember(56)]
    public string Currency { get; private set; }
}
