/*
 * Holds one audit-log entry for a printed refund receipt: the check's identifiers, sales location,
 * items, refund lines, total, tax lines and discount, the refund receipt number with the number of
 * the receipt it refers to, the Z-report number, the control unit, and an optional refund order
 * id. Construction goes through the JSON constructor, or during protobuf reads through the private
 * constructor with properties set by tag. After construction only SourceModified can be reassigned
 * from outside.
 */
using Weltetor.Wildcat.Shared.AuditLogs.Models.Checks;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Checks;

[ProtoContract]
public class CheckRefundReceiptPrintedAuditLogEvent : ICheckAuditLogEvent
{
    /// <summary>
    /// Newtonsoft binds JSON properties to these parameters by name; a value missing from the JSON
    /// arrives as its default, for example null for refundOrderId, and is stored without checks.
    /// </summary>
    [JsonConstructor]
    public CheckRefundReceiptPrintedAuditLogEvent(
        Guid outletId, Guid checkId, Guid tenantUserId, Guid? clientId,
        SalesLocationInfoWithName salesLocation, List<CheckItem> items, List<CheckRefund> refunds, Money totalAmount,
        List<MoneyWithTaxRate> taxes, Discount discount, Money discountAmount, string receiptNumber,
        string originalReceiptNumber,
        string zReportNumber, string controlUnitSerial, string controlUnitCode,
        AuditLogMetadata auditLogMetadata, DateTime sourceModified, DateTime timestamp, Incremental incremental,
        Guid? refundOrderId)
    {
        OutletId = outletId;
        CheckId = checkId;
        TenantUserId = tenantUserId;
        ClientId = clientId;
        SalesLocation = salesLocation;
        Items = items;
        Refunds = refunds;
        TotalAmount = totalAmount;
        Taxes = taxes;
        Discount = discount;
        DiscountAmount = discountAmount;
        ReceiptNumber = receiptNumber;
        // Kept beside ReceiptNumber so the refund receipt can be traced back to the receipt it
        // refunds; both are plain strings with no format checked.
        OriginalReceiptNumber = originalReceiptNumber;
        ZReportNumber = zReportNumber;
        ControlUnitSerial = controlUnitSerial;
        ControlUnitCode = controlUnitCode;
        AuditLogMetadata = auditLogMetadata;
        SourceModified = sourceModified;
        Timestamp = timestamp;
        Incremental = incremental;
        RefundOrderId = refundOrderId;
    }

    /// <summary>
    /// Tags 1 to 21 identify the values in the binary payload; their numbers must stay fixed for
    /// stored entries to remain readable.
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
    public List<CheckRefund> Refunds { get; private set; }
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
    public string OriginalReceiptNumber { get; private set; }
    [ProtoMember(14)]
    public string ZReportNumber { get; private set; }
    [ProtoMember(15)]
    public string ControlUnitSerial { get; private set; }
    [ProtoMember(16)]
    public string ControlUnitCode { get; private set; }
    [ProtoMember(17)]
    public AuditLogMetadata AuditLogMetadata { get; private set; }
    /// <summary>
    /// Public setter, so the modification time may be changed after the event is built.
    /// </summary>
    [ProtoMember(18)]
    public DateTime SourceModified { get; set; }
    [ProtoMember(19)]
    public DateTime Timestamp { get; private set; }
    [ProtoMember(20)]
    public Incremental Incremental { get; private set; }
    /// <summary>
    /// Nullable and given the last tag; it stays null when no refund order is linked.
    /// </summary>
    [ProtoMember(21)]
    public Guid? RefundOrderId { get; private set; }
    /// <summary>
    /// Used by protobuf-net; lists written empty read back as null because this constructor does
    /// not create them.
    /// </summary>
    private CheckRefundReceiptPrintedAuditLogEvent() { }

    /// <summary>
    /// Constant 1.1 for every instance.
    /// </summary>
    public Version GetDtoVersion()
    {
        return new Version(1, 1);
    }
}
