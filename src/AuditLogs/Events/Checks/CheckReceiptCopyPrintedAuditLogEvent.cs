/*
 * Holds one audit-log entry for a printed receipt copy: the check's identifiers, sales location,
 * items, payments, total, tax lines and discount, the copy number and the control unit that
 * produced it, the original receipt's number, time and control unit, a Z-report number and an
 * optional delivery type. JSON reads go through the marked constructor; protobuf reads use the
 * private constructor and fill properties by tag. Every property except SourceModified is fixed
 * after construction from outside the class.
 */
using Weltetor.Wildcat.Shared.AuditLogs.Models.Checks;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Checks;

[ProtoContract]
public class CheckReceiptCopyPrintedAuditLogEvent : ICheckAuditLogEvent
{
    /// <summary>
    /// Parameters are bound from JSON by name, so their names must stay in step with the property
    /// names; a missing JSON value arrives as the type default, such as Guid.Empty or
    /// DateTime.MinValue, and nothing here rejects it.
    /// </summary>
    [JsonConstructor]
    public CheckReceiptCopyPrintedAuditLogEvent(
        Guid outletId, Guid checkId, Guid tenantUserId, Guid? clientId, SalesLocationInfoWithName salesLocation,
        List<CheckItem> items, List<CheckPayment> payments, Money totalAmount, List<MoneyWithTaxRate> taxes,
        Discount discount, Money discountAmount, string receiptCopyNumber, string controlUnitSerial,
        string controlUnitCode, string originalReceiptNumber, DateTime originalReceiptTimestamp,
        string originalControlUnitSerial, string originalControlUnitCode, string zReportNumber,
        ReceiptDeliveryTypes? deliveryType, AuditLogMetadata auditLogMetadata, DateTime sourceModified,
        DateTime timestamp, Incremental incremental)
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
        ReceiptCopyNumber = receiptCopyNumber;
        ControlUnitSerial = controlUnitSerial;
        ControlUnitCode = controlUnitCode;
        OriginalReceiptNumber = originalReceiptNumber;
        OriginalReceiptTimestamp = originalReceiptTimestamp;
        OriginalControlUnitSerial = originalControlUnitSerial;
        OriginalControlUnitCode = originalControlUnitCode;
        ZReportNumber = zReportNumber;
        DeliveryType = deliveryType;
        AuditLogMetadata = auditLogMetadata;
        SourceModified = sourceModified;
        Timestamp = timestamp;
        Incremental = incremental;
    }

    /// <summary>
    /// Tags run 1 to 24 and each identifies its property on the wire; renumbering one would make
    /// entries already stored read into the wrong property.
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
    public string ReceiptCopyNumber { get; private set; }
    [ProtoMember(13)]
    public string ControlUnitSerial { get; private set; }
    [ProtoMember(14)]
    public string ControlUnitCode { get; private set; }
    /// <summary>
    /// The Original* values describe the receipt being copied and are kept separately from
    /// ControlUnitSerial and ControlUnitCode, which belong to the copy itself.
    /// </summary>
    [ProtoMember(15)]
    public string OriginalReceiptNumber { get; private set; }
    [ProtoMember(16)]
    public DateTime OriginalReceiptTimestamp { get; private set; }
    [ProtoMember(17)]
    public string OriginalControlUnitSerial { get; private set; }
    [ProtoMember(18)]
    public string OriginalControlUnitCode { get; private set; }
    [ProtoMember(19)]
    public string ZReportNumber { get; private set; }
    [ProtoMember(20)]
    public AuditLogMetadata AuditLogMetadata { get; private set; }
    /// <summary>
    /// The setter is public, unlike the rest, so the modification time can be overwritten after the
    /// event is built.
    /// </summary>
    [ProtoMember(21)]
    public DateTime SourceModified { get; set; }
    [ProtoMember(22)]
    public DateTime Timestamp { get; private set; }
    [ProtoMember(23)]
    public Incremental Incremental { get; private set; }
    /// <summary>
    /// Carries the highest tag although the constructor takes it earlier; only the tag matters for
    /// the binary layout. Being nullable, it stays null when no delivery type was given.
    /// </summary>
    [ProtoMember(24)]
    public ReceiptDeliveryTypes? DeliveryType { get; private set; }

    /// <summary>
    /// Used only by protobuf-net; lists left unset here come back null when they were written
    /// empty.
    /// </summary>
    private CheckReceiptCopyPrintedAuditLogEvent() { }


    /// <summary>
    /// Returns the fixed 1.2 for every instance.
    /// </summary>
    public Version GetDtoVersion()
    {
        return new Version(1, 2);
    }
}
