/*
 * Describes moving a check item. It records the check the event belongs to and a separate source
 * check id, the target item's quantity before and after, the resulting target item, and an action
 * type. It keeps two Incremental values, one for this check and one for the target check. Both are
 * set only by the public constructor or a deserializer. The DTO version it reports is higher than
 * that of the neighbouring check item events.
 */
using ProtoBuf;
using Newtonsoft.Json;
using Weltetor.Wildcat.Shared.ValueObjects;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.AuditLogs.Models.Checks;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Checks;

[ProtoContract]
public class CheckItemMovedAuditLogEvent : ICheckAuditLogEvent
{
    /// <summary>
    /// Newtonsoft binds JSON to these parameters by name, not position, so their order need not
    /// follow the protobuf tags. Renaming a parameter, however, breaks that binding.
    /// </summary>
    [JsonConstructor]
    public CheckItemMovedAuditLogEvent(
        Guid checkId,
        Guid sourceCheckId,
        Guid outletId,
        Guid tenantUserId,
        SalesLocationInfoWithName salesLocation,
        List<CheckItem> items,
        Guid? clientId,
        Quantity targetNewQuantity,
        Quantity targetOldQuantity,
        CheckItem targetNewCheckItem,
        AuditLogMetadata auditLogMetadata,
        DateTime sourceModified,
        DateTime timestamp,
        Incremental incremental,
        CheckActionTypes checkActionType,
        Incremental targetCheckIncremental)
    {
        CheckId = checkId;
        SourceCheckId = sourceCheckId;
        OutletId = outletId;
        TenantUserId = tenantUserId;
        SalesLocation = salesLocation;
        Items = items;
        ClientId = clientId;
        TargetNewQuantity = targetNewQuantity;
        TargetOldQuantity = targetOldQuantity;
        TargetNewCheckItem = targetNewCheckItem;
        AuditLogMetadata = auditLogMetadata;
        SourceModified = sourceModified;
        Timestamp = timestamp;
        Incremental = incremental;
        CheckActionType = checkActionType;
        TargetCheckIncremental = targetCheckIncremental;
    }

    private CheckItemMovedAuditLogEvent()
    {
        // constructor for mongo
    }

    [ProtoMember(1)] public Guid CheckId { get; private set; }
    [ProtoMember(2)] public Guid SourceCheckId { get; private set; }
    [ProtoMember(3)] public Guid OutletId { get; private set; }
    [ProtoMember(4)] public Guid TenantUserId { get; private set; }

    [ProtoMember(5)] public SalesLocationInfoWithName SalesLocation { get; private set; }

    [ProtoMember(6)] public List<CheckItem> Items { get; private set; }
    [ProtoMember(7)] public Guid? ClientId { get; private set; }
    [ProtoMember(8)] public Quantity TargetNewQuantity { get; private set; }
    [ProtoMember(9)] public Quantity TargetOldQuantity { get; private set; }
    /// <summary>
    /// TargetNewCheckItem is declared without ?, unlike OriginalItem on the other check item
    /// events, and the constructor requires it as an argument.
    /// </summary>
    [ProtoMember(10)] public CheckItem TargetNewCheckItem { get; private set; }
    [ProtoMember(11)] public AuditLogMetadata AuditLogMetadata { get; private set; }

    [ProtoMember(12)] public DateTime SourceModified { get; set; }

    [ProtoMember(13)] public DateTime Timestamp { get; private set; }

    [ProtoMember(14)] public Incremental Incremental { get; private set; }

    [ProtoMember(15)] public CheckActionTypes CheckActionType { get; private set; }

    [ProtoMember(16)] public Incremental TargetCheckIncremental { get; private set; }

    public Version GetDtoVersion()
    {
        // Returns 1.6, while the other check item events here return 1.4 or 1.5. A new Version
        // object is built on every call.
        return new Version(1,6);
    }
}
