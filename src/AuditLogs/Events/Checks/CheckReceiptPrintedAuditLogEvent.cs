/*
 * Holds one audit-log entry for a printed receipt: the check's identifiers, sales location, items,
 * payments, total, tax lines, discount and discount amount, the receipt and Z-report numbers, and
 * the control unit serial and code. It is built either through the JSON constructor or, during
 * protobuf reads, through the private constructor plus tag-based assignment. SourceModified is the
 * only property with a public setter.
 */
using Weltetor.Wildcat.Shared.AuditLogs.Models.Checks;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Checks;

[ProtoContract]
public class CheckReceiptPrintedAuditLogEvent : ICheckAuditLogEvent
{

    /// <summary>
    /// Parameters map to JSON properties by name; nothing is validated or copied, so the caller's
    /// lists become the event's lists.
    /// </summary>
    [JsonConstructor]
    public CheckReceiptPrintedAuditLogEvent(Guid outletId, Guid checkId, Guid tenantUserId, Guid? clientId, SalesLocationInfoWithName salesLocation, List<CheckItem> items, List<CheckPayment> payments, Money totalAmount, List<MoneyWithTaxRate> taxes, Discount discount, Money discountAmount, string receiptNumber, string zReportNumber, string controlUnitSerial, string controlUnitCode, AuditLogMetadata auditLogMetadata, DateTime sourceModified, DateTime timestamp, Incremental incremental)
    {
        OutletId = outletId;
        CheckId = checkId;
        TenantUserId = tenantUserId;
        ClientId = clientId;
        SalesLocation = salesLocation;
        Items = items;
        Payments = payments;
        TotalAmount = totalAmount;
        Taxes = taxes;
        Discount = discount;
        DiscountAmount = discountAmount;
        ReceiptNumber = receiptNumber;
        ZReportNumber = zReportNumber;
        ControlUnitSerial = controlUnitSerial;
        ControlUnitCode = controlUnitCode;
        AuditLogMetadata = auditLogMetadata;
        SourceModified = sourceModified;
        Timestamp = timestamp;
        Incremental = incremental;
    }

    /// <summary>
    /// Tags 1 to 19 key the binary layout and must keep their numbers for stored entries to read
    /// back correctly.
    /// </summary>
    [ProtoMember(1)]
    public Guid OutletId { get; private set; }
    [ProtoMember(2)]
    public Guid CheckId { get; private set; }
    [ProtoMember(3)]
    public Guid TenantUserId { get; private set; }
    [ProtoMember(4)]
    public Guid? ClientId { get; private set; }
    [ProtoMember(5)]
    public SalesLocationInfoWithName SalesLocation { get; private set; }
    [ProtoMember(6)]
    public List<CheckItem> Items { get; private set; }
    [ProtoMember(7)]
    public List<CheckPayment> Payments { get; private set; }
    [ProtoMember(8)]
    public Money TotalAmount { get; private set; }
    [ProtoMember(9)]
    public List<MoneyWithTaxRate> Taxes { get; private set; }
    [ProtoMember(10)]
    public Discount Discount { get; private set; }
    [ProtoMember(11)]
    public Money DiscountAmount { get; private set; }
    [ProtoMember(12)]
    public string ReceiptNumber { get; private set; }
    [ProtoMember(13)]
    public string ZReportNumber { get; private set; }
    [ProtoMember(14)]
    public string ControlUnitSerial { get; private set; }
    [ProtoMember(15)]
    public string ControlUnitCode { get; private set; }
    [ProtoMember(16)]
    public AuditLogMetadata AuditLogMetadata { get; private set; }
    /// <summary>
    /// Public setter: the modification time can be replaced after construction, while all other
    /// values stay as constructed.
    /// </summary>
    [ProtoMember(17)]
    public DateTime SourceModified { get; set; }
    [ProtoMember(18)]
    public DateTime Timestamp { get; private set; }
    [ProtoMember(19)]
    public Incremental Incremental { get; private set; }

    /// <summary>
    /// Needed by protobuf-net for reads; lists not present on the wire, including ones written
    /// empty, remain null.
    /// </summary>
    private CheckReceiptPrintedAuditLogEvent() { }


    /// <summary>
    /// Returns 1.2 regardless of instance data.
    /// </summary>
    public Version GetDtoVersion()
    {
        return new Version(1, 2);
    }
}
