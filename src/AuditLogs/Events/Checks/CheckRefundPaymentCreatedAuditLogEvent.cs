/*
 * Holds one audit-log entry for a refund payment on a check: client, check, outlet, user and order
 * identifiers, the sales location and items, three money values named Amount, AmountRefunded and
 * TotalAmountRefunded, the refund lines and the control unit serial and code. Unlike the print
 * events it has no SourceModified value.
 */
using Weltetor.Wildcat.Shared.AuditLogs.Models.Checks;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Checks;

[ProtoContract]
public class CheckRefundPaymentCreatedAuditLogEvent : ICheckAuditLogEvent
{
    /// <summary>
    /// The parameter order starts with clientId and differs from the other check events, but
    /// Newtonsoft binds by name, so only the names must match the JSON.
    /// </summary>
    [JsonConstructor]
    public CheckRefundPaymentCreatedAuditLogEvent(Guid? clientId, Guid checkId, Guid outletId, Guid tenantUserId, Guid orderId, SalesLocationInfoWithName salesLocation, List<CheckItem> items, DateTime timestamp, Incremental incremental, AuditLogMetadata auditLogMetadata, Money amount, Money amountRefunded, Money totalAmountRefunded, List<CheckRefund> refunds, string controlUnitSerial, string controlUnitCode)
    {
        ClientId = clientId;
        CheckId = checkId;
        OutletId = outletId;
        TenantUserId = tenantUserId;
        OrderId = orderId;
        SalesLocation = salesLocation;
        Items = items;
        Timestamp = timestamp;
        Incremental = incremental;
        AuditLogMetadata = auditLogMetadata;
        Amount = amount;
        AmountRefunded = amountRefunded;
        TotalAmountRefunded = totalAmountRefunded;
        Refunds = refunds;
        ControlUnitSerial = controlUnitSerial;
        ControlUnitCode = controlUnitCode;
    }

    [ProtoMember(1)]
    public Guid? ClientId { get; private set; }
    [ProtoMember(2)]
    public Guid CheckId { get; private set; }
    [ProtoMember(3)]
    public Guid OutletId { get; private set; }
    [ProtoMember(4)]
    public Guid TenantUserId { get; private set; }
    [ProtoMember(5)]
    public Guid OrderId { get; private set; }
    [ProtoMember(6)]
    public SalesLocationInfoWithName SalesLocation { get; private set; }
    [ProtoMember(7)]
    public List<CheckItem> Items { get; private set; }
    [ProtoMember(8)]
    public DateTime Timestamp { get; private set; }
    [ProtoMember(9)]
    public Incremental Incremental { get; private set; }
    [ProtoMember(10)]
    public AuditLogMetadata AuditLogMetadata { get; private set; }
    /// <summary>
    /// The three amounts are stored exactly as passed; this class does not derive or check any of
    /// them against the others or against Refunds.
    /// </summary>
    [ProtoMember(11)]
    public Money Amount { get; private set; }
    [ProtoMember(12)]
    public Money AmountRefunded { get; private set; }
    [ProtoMember(13)]
    public Money TotalAmountRefunded { get; private set; }
    [ProtoMember(14)]
    public List<CheckRefund> Refunds { get; private set; }
    [ProtoMember(15)]
    public string ControlUnitSerial { get; private set; }
    [ProtoMember(16)]
    public string ControlUnitCode { get; private set; }

    /// <summary>
    /// For protobuf reads only; properties start at defaults, and empty lists read back as null.
    /// </summary>
    private CheckRefundPaymentCreatedAuditLogEvent() { }


    /// <summary>
    /// Always 1.2, independent of the instance.
    /// </summary>
    public Version GetDtoVersion()
    {
        return new Version(1, 2);
    }
}
