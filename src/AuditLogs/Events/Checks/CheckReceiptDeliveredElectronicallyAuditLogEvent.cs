/*
 * Holds one audit-log entry for a receipt delivered electronically: outlet, check, user and
 * optional client identifiers, the receipt type, the delivery type, metadata and two times. Unlike
 * the other check events it implements IAuditLogEvent and carries no items, amounts or Incremental
 * value.
 */
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Models.Sales;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Checks;

[ProtoContract]
public class CheckReceiptDeliveredElectronicallyAuditLogEvent : IAuditLogEvent
{
    /// <summary>
    /// Newtonsoft binds JSON to these parameters by name; absent values become type defaults
    /// without any check.
    /// </summary>
    [JsonConstructor]
    public CheckReceiptDeliveredElectronicallyAuditLogEvent(
        Guid outletId, Guid checkId, Guid tenantUserId, Guid? clientId, ReceiptTypes receiptType,
        ReceiptDeliveryTypes deliveryType, AuditLogMetadata auditLogMetadata, DateTime sourceModified, DateTime timestamp)
    {
        OutletId = outletId;
        CheckId = checkId;
        TenantUserId = tenantUserId;
        ClientId = clientId;
        ReceiptType = receiptType;
        DeliveryType = deliveryType;
        AuditLogMetadata = auditLogMetadata;
        SourceModified = sourceModified;
        Timestamp = timestamp;
    }

    [ProtoMember(1)]
    public Guid OutletId { get; private set; }
    [ProtoMember(2)]
    public Guid CheckId { get; private set; }
    [ProtoMember(3)]
    public Guid TenantUserId { get; private set; }
    [ProtoMember(4)]
    public Guid? ClientId { get; private set; }
    [ProtoMember(5)]
    public ReceiptTypes ReceiptType { get; private set; }
    [ProtoMember(6)]
    public ReceiptDeliveryTypes DeliveryType { get; private set; }
    [ProtoMember(7)]
    public AuditLogMetadata AuditLogMetadata { get; private set; }
    /// <summary>
    /// Here SourceModified has a private setter, so unlike the print events it cannot be changed
    /// after construction.
    /// </summary>
    [ProtoMember(8)]
    public DateTime SourceModified { get; private set; }
    [ProtoMember(9)]
    public DateTime Timestamp { get; private set; }

    /// <summary>
    /// Lets protobuf-net create an empty instance before assigning tags 1 to 9.
    /// </summary>
    private CheckReceiptDeliveredElectronicallyAuditLogEvent() { }


    /// <summary>
    /// Fixed at 1.0 for every instance.
    /// </summary>
    public Version GetDtoVersion()
    {
        return new Version(1, 0);
    }
}
