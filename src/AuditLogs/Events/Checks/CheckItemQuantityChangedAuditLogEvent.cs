/*
 * Records a change in a check item's quantity using old and new Quantity values, plus a
 * CheckActionTypes value for the kind of action. Besides the check itself, it can reference a
 * parent check and a target check. Each is given by a nullable id and an Incremental declared
 * without ?, so the constructor requires both Incremental arguments even when the ids are null.
 * State is set through the public constructor, or by a deserializer via the private constructor
 * and private setters. Only SourceModified stays writable afterwards.
 */
using ProtoBuf;
using Newtonsoft.Json;
using Weltetor.Wildcat.Shared.ValueObjects;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.AuditLogs.Models.Checks;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Checks;

[ProtoContract]
public class CheckItemQuantityChangedAuditLogEvent : ICheckAuditLogEvent
{
    /// <summary>
    /// The blank line does not detach the attribute, so JsonConstructor still applies to the
    /// constructor below it.
    /// </summary>
    [JsonConstructor]

    public CheckItemQuantityChangedAuditLogEvent(
        Guid outletId,
        Guid tenantUserId,
        Guid checkId,
        Quantity oldQuantity,
        Quantity newQuantity,
        Guid? clientId,
        SalesLocationInfoWithName salesLocation,
        List<CheckItem> items,
        CheckActionTypes actionType,
        Guid? parentCheckId,
        Incremental parentCheckIncremental,
        Guid? targetCheckId,
        Incremental targetCheckIncremental,
        AuditLogMetadata auditLogMetadata,
        DateTime sourceModified,
        DateTime timestamp,
        Incremental incremental,
        CheckItem? originalItem = null)
    {
        OutletId = outletId;
        TenantUserId = tenantUserId;
        CheckId = checkId;
        OldQuantity = oldQuantity;
        NewQuantity = newQuantity;
        ClientId = clientId;
        SalesLocation = salesLocation;
        Items = items;
        ActionType = actionType;
        ParentCheckId = parentCheckId;
        ParentCheckIncremental = parentCheckIncremental;
        TargetCheckId = targetCheckId;
        TargetCheckIncremental = targetCheckIncremental;
        AuditLogMetadata = auditLogMetadata;
        SourceModified = sourceModified;
        Timestamp = timestamp;
        Incremental = incremental;
        OriginalItem = originalItem;
    }

    private CheckItemQuantityChangedAuditLogEvent()
    {
        // constructor for mongo
    }

    [ProtoMember(1)] public Guid OutletId { get; private set; }
    [ProtoMember(2)] public Guid TenantUserId { get; private set; }
    [ProtoMember(3)] public Guid CheckId { get; private set; }

    [ProtoMember(4)] public Quantity OldQuantity { get; private set; }

    [ProtoMember(5)] public Quantity NewQuantity { get; private set; }
    [ProtoMember(6)] public Guid? ClientId { get; private set; }

    [ProtoMember(7)] public SalesLocationInfoWithName SalesLocation { get; private set; }

    [ProtoMember(8)] public List<CheckItem> Items { get; private set; }
    [ProtoMember(9)] public CheckActionTypes ActionType { get; private set; }
    /// <summary>
    /// The parent and target ids use tags 10 and 11, while their Incremental partners use 16 and
    /// 17, after Incremental at 15. Matching fields are therefore not adjacent on the wire and are
    /// paired by name only.
    /// </summary>
    [ProtoMember(10)] public Guid? ParentCheckId { get; private set; }
    [ProtoMember(11)] public Guid? TargetCheckId { get; private set; }
    [ProtoMember(12)] public AuditLogMetadata AuditLogMetadata { get; private set; }

    [ProtoMember(13)] public DateTime SourceModified { get; set; }

    [ProtoMember(14)] public DateTime Timestamp { get; private set; }

    [ProtoMember(15)] public Incremental Incremental { get; private set; }

    [ProtoMember(16)] public Incremental ParentCheckIncremental { get; private set; }

    [ProtoMember(17)] public Incremental TargetCheckIncremental { get; private set; }

    [ProtoMember(18)] public CheckItem? OriginalItem { get; private set; }

    public Version GetDtoVersion()
    {
        // Returns 1.5, which sits between the 1.4 of most check item events and the 1.6 of the
        // move event.
        return new Version(1,5);
    }
}
