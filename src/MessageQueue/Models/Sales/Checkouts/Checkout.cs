/*
 * Carries one checkout as a message-queue contract that can be read both as JSON and as protobuf.
 * It holds the checkout's status, customer, money totals and order details, plus its lists of
 * items, fees, payments, tickets, metadata and attendees. Newtonsoft.Json builds an instance
 * through the public constructor by matching JSON property names to its parameters. protobuf-net
 * instead creates it through the private parameterless constructor and then sets each tagged
 * property. Nested types such as CheckoutItem and CheckoutAttendee are written inside this
 * message, so their tag numbers belong to the same wire format.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Checkouts;

[ProtoContract]
public class Checkout : IMessageQueueDto
{
    /// <summary>
    /// JSON written from these properties is read back by matching each property name, ignoring
    /// case, to a parameter here. Renaming only one side leaves that value at its type's default,
    /// such as Guid.Empty or 0m.
    /// </summary>
    [JsonConstructor]
    public Checkout(Guid id, Guid outletId, DateTime created, DateTime modified, CheckoutStatuses status, CustomerInfo customer, DeliveryInfo? delivery, string? instructions, decimal totalAmount, decimal taxAmount, decimal subtotalInclTax, decimal subtotalExclTax, decimal subTotalDiscountInclTax, decimal subTotalDiscountExclTax, decimal feeAmountInclTax, decimal feeAmountExclTax, DiscountInfo discountInfo, CurrencyCode currency, OrderFormats orderFormat, OrderTypes orderType, ServiceTime? serviceTime, Guid saleSourceId, SalesLocationInfo salesLocation, Guid? orderId, DateTime? authorizedAt, DateTime? capturedAt, DateTime? canceledAt, CancelInfo? cancelInfo, PreOrderInfo? preOrderInfo, Guid? messagingProviderId, string? externalId, List<CheckoutItem> items, List<CheckoutFee>? fees, List<CheckoutPayment> payments, List<CheckoutTicket> tickets, List<CheckoutMetadata> metadata, Incremental incremental, List<CheckoutAttendee> attendees, decimal totalAmountPlusTip)
    {
        Id = id;
        OutletId = outletId;
        Created = created;
        Modified = modified;
        Status = status;
        Customer = customer;
        Delivery = delivery;
        Instructions = instructions;
        TotalAmount = totalAmount;
        TaxAmount = taxAmount;
        SubtotalInclTax = subtotalInclTax;
        SubtotalExclTax = subtotalExclTax;
        SubTotalDiscountInclTax = subTotalDiscountInclTax;
        SubTotalDiscountExclTax = subTotalDiscountExclTax;
        FeeAmountInclTax = feeAmountInclTax;
        FeeAmountExclTax = feeAmountExclTax;
        DiscountInfo = discountInfo;
        Currency = currency;
        OrderFormat = orderFormat;
        OrderType = orderType;
        ServiceTime = serviceTime;
        SaleSourceId = saleSourceId;
        SalesLocation = salesLocation;
        OrderId = orderId;
        AuthorizedAt = authorizedAt;
        CapturedAt = capturedAt;
        CanceledAt = canceledAt;
        CancelInfo = cancelInfo;
        PreOrderInfo = preOrderInfo;
        MessagingProviderId = messagingProviderId;
        ExternalId = externalId;
        // The list arguments are stored as given, not copied, so a caller that later changes one
        // of those lists also changes this message.
        Items = items;
        Fees = fees;
        Payments = payments;
        Tickets = tickets;
        Metadata = metadata;
        Incremental = incremental;
        Attendees = attendees;
        TotalAmountPlusTip = totalAmountPlusTip;
    }

    // ReSharper disable once UnusedMember.Local
    private Checkout()
    {
    }

    /// <summary>
    /// The ProtoMember numbers identify each field on the wire, not the property names or their
    /// declaration order. Changing a number makes messages already written land in the wrong
    /// property or fail to read.
    /// </summary>
    [ProtoMember(1)] public Guid Id { get; set; }
    [ProtoMember(2)] public Guid OutletId { get; set; }
    [ProtoMember(3)] public DateTime Created { get; set; }
    [ProtoMember(4)] public DateTime Modified { get; set; }
    [ProtoMember(5)] public CheckoutStatuses Status { get; set; }
    [ProtoMember(6)] public CustomerInfo Customer { get; set; }
    [ProtoMember(7)] public DeliveryInfo? Delivery { get; set; }
    [ProtoMember(8)] public string? Instructions { get; set; }
    [ProtoMember(9)] public decimal TotalAmount { get; set; }
    [ProtoMember(10)] public decimal TaxAmount { get; set; }
    [ProtoMember(11)] public decimal SubtotalInclTax { get; set; }
    [ProtoMember(12)] public decimal SubtotalExclTax { get; set; }
    [ProtoMember(13)] public decimal SubTotalDiscountInclTax { get; set; }
    [ProtoMember(14)] public decimal SubTotalDiscountExclTax { get; set; }
    [ProtoMember(15)] public decimal FeeAmountInclTax { get; set; }
    [ProtoMember(16)] public decimal FeeAmountExclTax { get; set; }
    [ProtoMember(17)] public DiscountInfo DiscountInfo { get; set; }
    [ProtoMember(18)] public CurrencyCode Currency { get; set; }
    [ProtoMember(19)] public OrderFormats OrderFormat { get; set; }
    [ProtoMember(20)] public ServiceTime? ServiceTime { get; set; }
    [ProtoMember(21)] public Guid SaleSourceId { get; set; }
    [ProtoMember(22)] public SalesLocationInfo SalesLocation { get; set; }
    [ProtoMember(23)] public Guid? OrderId { get; set; }
    [ProtoMember(24)] public DateTime? AuthorizedAt { get; set; }
    [ProtoMember(25)] public DateTime? CapturedAt { get; set; }
    [ProtoMember(26)] public DateTime? CanceledAt { get; set; }
    [ProtoMember(27)] public CancelInfo? CancelInfo { get; set; }
    [ProtoMember(28)] public PreOrderInfo? PreOrderInfo { get; set; }
    [ProtoMember(29)] public Guid? MessagingProviderId { get; set; }
    [ProtoMember(30)] public string? ExternalId { get; set; }
    /// <summary>
    /// OrderType sits next to OrderFormat in the constructor but takes tag 31, because tag order
    /// and constructor order are independent. Moving it to 20 would clash with ServiceTime.
    /// </summary>
    [ProtoMember(31)] public OrderTypes OrderType { get; set; }
    /// <summary>
    /// protobuf-net writes an empty list as no entries at all. After a protobuf read through the
    /// private constructor, this and the other lists can therefore be null rather than empty,
    /// although only Fees is declared nullable.
    /// </summary>
    [ProtoMember(32)] public List<CheckoutItem> Items { get; set; }
    [ProtoMember(33)] public List<CheckoutFee>? Fees { get; set; }
    [ProtoMember(34)] public List<CheckoutPayment> Payments { get; set; }
    [ProtoMember(35)] public List<CheckoutTicket> Tickets { get; set; }
    [ProtoMember(36)] public List<CheckoutMetadata> Metadata { get; set; }
    [ProtoMember(37)] public Incremental Incremental { get; set; }
    [ProtoMember(38)] public List<CheckoutAttendee> Attendees { get; set; }

    /// <summary>
    /// Tag 39 is the highest number in use here. A new property needs a fresh number such as 40,
    /// never one that was used before.
    /// </summary>
    [ProtoMember(39)] public decimal TotalAmountPlusTip { get; set; }

    /// <summary>
    /// 2.0 Initial version.
    /// </summary>
    public Version GetDtoVersion()
    {
        // Returns a fixed 2.0 on every call, independent of any property value.
        return new Version(2, 0);
    }
}
