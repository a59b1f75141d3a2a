/*
 * Holds a snapshot of a sales check for audit logging: its outlet, timestamps, order format,
 * monetary totals, discount, currency, location, who opened and closed it, and its line items.
 * Every property is publicly settable except Incremental, which can only arrive through the
 * constructor or protobuf-net's tag 30. The class holds values as given and does no arithmetic or
 * validation. Consistency between the totals, the items and the closed-state fields therefore
 * rests with whoever builds it. GetDtoVersion is its only behaviour.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Models.Checks;

[ProtoContract]
public class Check : IAuditLogDto
{
    /// <summary>
    /// Newtonsoft.Json binds JSON to these 30 parameters by name. Because Incremental has no
    /// setter, this constructor is its only JSON path, and a document that lacks it passes the
    /// parameter type's default.
    /// </summary>
    [JsonConstructor]
    public Check(
        Guid id,
        Guid outletId,
        DateTime created,
        DateTime modified,
        OrderFormats orderFormat,
        Guid saleSourceId,
        decimal totalAmount,
        decimal totalAmountPlusTip,
        decimal taxAmount,
        decimal subtotalInclTax,
        decimal subtotalExclTax,
        decimal subTotalDiscountInclTax,
        decimal subTotalDiscountExclTax,
        decimal remainingAmountToPay,
        Guid? discountId,
        string discountName,
        DiscountValue discountValue,
        CurrencyCode currency,
        SalesLocationInfo salesLocation,
        Guid createdCheckTenantUserId,
        Guid? closedCheckTenantUserId,
        Guid createdCheckClientId,
        Guid? closedCheckClientId,
        Guid? orderId,
        bool isClosed,
        long? customTicketNumber,
        CompanyInfo companyInfo,
        int? guestCount,
        List<CheckItem> items,
        Incremental incremental)
    {
        Id = id;
        OutletId = outletId;
        Created = created;
        Modified = modified;
        OrderFormat = orderFormat;
        SaleSourceId = saleSourceId;
        TotalAmount = totalAmount;
        TotalAmountPlusTip = totalAmountPlusTip;
        TaxAmount = taxAmount;
        SubtotalInclTax = subtotalInclTax;
        SubtotalExclTax = subtotalExclTax;
        SubTotalDiscountInclTax = subTotalDiscountInclTax;
        SubTotalDiscountExclTax = subTotalDiscountExclTax;
        RemainingAmountToPay = remainingAmountToPay;
        DiscountId = discountId;
        DiscountName = discountName;
        DiscountValue = discountValue;
        Currency = currency;
        SalesLocation = salesLocation;
        CreatedCheckTenantUserId = createdCheckTenantUserId;
        ClosedCheckTenantUserId = closedCheckTenantUserId;
        CreatedCheckClientId = createdCheckClientId;
        ClosedCheckClientId = closedCheckClientId;
        OrderId = orderId;
        IsClosed = isClosed;
        CustomTicketNumber = customTicketNumber;
        CompanyInfo = companyInfo;
        GuestCount = guestCount;
        Items = items;
        Incremental = incremental;
    }

    // ProtoBuf requires a constructor
    private Check()
    {
    }

    /// <summary>
    /// Tags 1 to 30 are the wire identity of these members. Reordering the declarations is
    /// harmless, but renumbering a tag breaks data already written.
    /// </summary>
    [ProtoMember(1)]
    public Guid Id { get; set; }

    [ProtoMember(2)]
    public Guid OutletId { get; set; }

    [ProtoMember(3)]
    public DateTime Created { get; set; }

    [ProtoMember(4)]
    public DateTime Modified { get; set; }

    [ProtoMember(5)]
    public OrderFormats OrderFormat { get; set; }

    [ProtoMember(6)]
    public Guid SaleSourceId { get; set; }

    [ProtoMember(7)]
    public decimal TotalAmount { get; set; }

    [ProtoMember(8)]
    public decimal TotalAmountPlusTip { get; set; }

    [ProtoMember(9)]
    public decimal TaxAmount { get; set; }

    [ProtoMember(10)]
    public decimal SubtotalInclTax { get; set; }

    [ProtoMember(11)]
    public decimal SubtotalExclTax { get; set; }

    [ProtoMember(12)]
    public decimal SubTotalDiscountInclTax { get; set; }

    [ProtoMember(13)]
    public decimal SubTotalDiscountExclTax { get; set; }

    [ProtoMember(14)]
    public decimal RemainingAmountToPay { get; set; }

    /// <summary>
    /// DiscountId, ClosedCheckTenantUserId, ClosedCheckClientId, OrderId, CustomTicketNumber and
    /// GuestCount are nullable. Under protobuf-net a null is written as an absent field and reads
    /// back as null.
    /// </summary>
    [ProtoMember(15)]
    public Guid? DiscountId { get; set; }

    [ProtoMember(16)]
    public string DiscountName { get; set; }

    [ProtoMember(17)]
    public DiscountValue DiscountValue { get; set; }

    [ProtoMember(18)]
    public CurrencyCode Currency { get; set; }

    [ProtoMember(19)]
    public SalesLocationInfo SalesLocation { get; set; }

    [ProtoMember(20)]
    public Guid CreatedCheckTenantUserId { get; set; }

    [ProtoMember(21)]
    public Guid? ClosedCheckTenantUserId { get; set; }

    [ProtoMember(22)]
    public Guid CreatedCheckClientId { get; set; }

    [ProtoMember(23)]
    public Guid? ClosedCheckClientId { get; set; }

    [ProtoMember(24)]
    public Guid? OrderId { get; set; }

    [ProtoMember(25)]
    public bool IsClosed { get; set; }

    [ProtoMember(26)]
    public long? CustomTicketNumber { get; set; }

    [ProtoMember(27)]
    public CompanyInfo CompanyInfo { get; set; }

    [ProtoMember(28)]
    public int? GuestCount { get; set; }

    /// <summary>
    /// protobuf-net writes nothing for an empty list, and the private constructor leaves Items
    /// unset. An empty Items list therefore reads back as null rather than empty.
    /// </summary>
    [ProtoMember(29)]
    public List<CheckItem> Items { get; set; }

    /// <summary>
    /// Get-only; protobuf-net fills it through the property's backing field and Json.NET through the
    /// public constructor.
    /// </summary>
    [ProtoMember(30)]
    public Incremental Incremental { get; }

    /// <summary>
    /// Returns a fixed 1.2 for every instance; as a method it is not part of either serialized
    /// form.
    /// </summary>
    public Version GetDtoVersion()
    {
        return new Version(1, 2);
    }
}
