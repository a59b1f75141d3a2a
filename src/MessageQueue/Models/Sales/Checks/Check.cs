/*
 * Carries a snapshot of a sales check across the message queue: identity, timestamps, outlet and
 * users, numbering, discounts, monetary totals, and its item, payment and metadata lists. The JSON
 * constructor takes every value and assigns each one to its property. The private parameterless
 * constructor lets a serializer create an empty instance and fill it. Binary serialization uses
 * protobuf-net tags 1 to 40, which follow the constructor's parameter order. JSON binds through
 * the annotated constructor in both System.Text.Json and Newtonsoft.Json.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Checks;

#region

using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

#endregion

/// <summary>
/// Protobuf-net identifies members by tag number, not by name. Renumbering a ProtoMember, or
/// reusing a number, makes messages already on the queue read into the wrong property.
/// </summary>
[ProtoContract]
public class Check : IMessageQueueDto
{
    /// <summary>
    /// Both JSON libraries match incoming property names to these parameter names. If a parameter
    /// is renamed without renaming the JSON field, that value silently falls back to its default.
    /// </summary>
    [System.Text.Json.Serialization.JsonConstructor]
    [Newtonsoft.Json.JsonConstructor]
    public Check(
        Guid id,
        DateTime created,
        DateTime modified,
        Guid outletId,
        OrderFormats orderFormat,
        OrderTypes orderType,
        CurrencyCode currency,
        SalesLocationInfo salesLocation,
        Guid? orderId,
        DateTime? deleted,
        Guid? closedCheckTenantUserId,
        Guid createdCheckTenantUserId,
        Guid? closedCheckClientId,
        Guid createdCheckClientId,
        long? customTicketNumber,
        CompanyInfo companyInfo,
        DiscountValue discountValue,
        DiscountInfo discountInfo,
        string customName,
        int? guestCount,
        Guid saleSourceId,
        long ticketNumber,
        long serialNumber,
        long referenceNumber,
        Guid? collectionTicketId,
        bool lingerWhenClosed,
        Guid? groupId,
        bool isHidden,
        decimal totalAmount,
        decimal totalAmountPlusTip,
        decimal subtotalInclTax,
        decimal subtotalExclTax,
        decimal subTotalDiscountInclTax,
        decimal subTotalDiscountExclTax,
        decimal taxAmount,
        decimal remainingAmountToPay,
        List<AmountWithTaxRate> amountPerTax,
        List<CheckItem> items,
        List<CheckPayment> payments,
        List<CheckMetadata> metadata)
    {
        Id = id;
        Created = created;
        Modified = modified;
        OutletId = outletId;
        OrderFormat = orderFormat;
        OrderType = orderType;
        Currency = currency;
        SalesLocation = salesLocation;
        OrderId = orderId;
        Deleted = deleted;
        ClosedCheckTenantUserId = closedCheckTenantUserId;
        CreatedCheckTenantUserId = createdCheckTenantUserId;
        ClosedCheckClientId = closedCheckClientId;
        CreatedCheckClientId = createdCheckClientId;
        CustomTicketNumber = customTicketNumber;
        CompanyInfo = companyInfo;
        DiscountValue = discountValue;
        DiscountInfo = discountInfo;
        CustomName = customName;
        GuestCount = guestCount;
        SaleSourceId = saleSourceId;
        TicketNumber = ticketNumber;
        SerialNumber = serialNumber;
        ReferenceNumber = referenceNumber;
        CollectionTicketId = collectionTicketId;
        LingerWhenClosed = lingerWhenClosed;
        GroupId = groupId;
        IsHidden = isHidden;
        TotalAmount = totalAmount;
        TotalAmountPlusTip = totalAmountPlusTip;
        SubtotalInclTax = subtotalInclTax;
        SubtotalExclTax = subtotalExclTax;
        SubTotalDiscountInclTax = subTotalDiscountInclTax;
        SubTotalDiscountExclTax = subTotalDiscountExclTax;
        TaxAmount = taxAmount;
        RemainingAmountToPay = remainingAmountToPay;
        // The lists are stored as the references passed in, with no copy and no null check. A null
        // argument leaves the property null, and a caller that later changes its list changes this
        // check too.
        AmountPerTax = amountPerTax;
        Items = items;
        Payments = payments;
        Metadata = metadata;
    }

    /// <summary>
    /// Gives a serializer a way to create the object without arguments. Every property starts at
    /// its default, including null lists, until the serializer fills it.
    /// </summary>
    private Check()
    { }

    [ProtoMember(1)]
    public Guid Id { get; set; }

    [ProtoMember(2)]
    public DateTime Created { get; set; }

    [ProtoMember(3)]
    public DateTime Modified { get; set; }

    [ProtoMember(4)]
    public Guid OutletId { get; set; }

    [ProtoMember(5)]
    public OrderFormats OrderFormat { get; set; }

    [ProtoMember(6)]
    public OrderTypes OrderType { get; set; }

    [ProtoMember(7)]
    public CurrencyCode Currency { get; set; }

    [ProtoMember(8)]
    public SalesLocationInfo SalesLocation { get; set; }

    [ProtoMember(9)]
    public Guid? OrderId { get; set; }

    [ProtoMember(10)]
    public DateTime? Deleted { get; set; }

    [ProtoMember(11)]
    public Guid? ClosedCheckTenantUserId { get; set; }

    [ProtoMember(12)]
    public Guid CreatedCheckTenantUserId { get; set; }

    [ProtoMember(13)]
    public Guid? ClosedCheckClientId { get; set; }

    [ProtoMember(14)]
    public Guid CreatedCheckClientId { get; set; }

    [ProtoMember(15)]
    public long? CustomTicketNumber { get; set; }

    [ProtoMember(16)]
    public CompanyInfo CompanyInfo { get; set; }

    [ProtoMember(17)]
    public DiscountValue DiscountValue { get; set; }

    [ProtoMember(18)]
    public DiscountInfo DiscountInfo { get; set; }

    /// <summary>
    /// CustomName and the numbering, grouping and visibility properties below have private setters.
    /// After construction, only code inside this class or a serializer can change them.
    /// </summary>
    [ProtoMember(19)]
    public string CustomName { get; private set; }

    [ProtoMember(20)]
    public int? GuestCount { get; set; }

    [ProtoMember(21)]
    public Guid SaleSourceId { get; set; }

    [ProtoMember(22)]
    public long TicketNumber { get; private set; }

    [ProtoMember(23)]
    public long SerialNumber { get; private set; }

    [ProtoMember(24)]
    public long ReferenceNumber { get; private set; }

    [ProtoMember(25)]
    public Guid? CollectionTicketId { get; private set; }

    [ProtoMember(26)]
    public bool LingerWhenClosed { get; private set; }

    [ProtoMember(27)]
    public Guid? GroupId { get; private set; }

    [ProtoMember(28)]
    public bool IsHidden { get; private set; }

    /// <summary>
    /// Amounts are kept exactly as given. Nothing in this class recalculates them or checks the
    /// totals against Items or Payments.
    /// </summary>
    [ProtoMember(29)]
    public decimal TotalAmount { get; set; }

    [ProtoMember(30)]
    public decimal TotalAmountPlusTip { get; set; }

    [ProtoMember(31)]
    public decimal SubtotalInclTax { get; set; }

    [ProtoMember(32)]
    public decimal SubtotalExclTax { get; set; }

    [ProtoMember(33)]
    public decimal SubTotalDiscountInclTax { get; set; }

    [ProtoMember(34)]
    public decimal SubTotalDiscountExclTax { get; set; }

    [ProtoMember(35)]
    public decimal TaxAmount { get; set; }

    [ProtoMember(36)]
    public decimal RemainingAmountToPay { get; set; }

    /// <summary>
    /// Protobuf-net writes nothing for an empty list, and on reading it creates a list only when
    /// entries arrive. Since no constructor here initialises these lists, a list sent empty arrives
    /// as null.
    /// </summary>
    [ProtoMember(37)]
    public List<AmountWithTaxRate> AmountPerTax { get; set; }

    [ProtoMember(38)]
    public List<CheckItem> Items { get; set; }

    [ProtoMember(39)]
    public List<CheckPayment> Payments { get; set; }

    [ProtoMember(40)]
    public List<CheckMetadata> Metadata { get; set; }

    /// <summary>
    /// The version is a fixed 3.0. Nothing here derives it from the members, so it changes only
    /// when edited here.
    /// </summary>
    public Version GetDtoVersion() => new(3, 0);
}
