/*
 * Describes an audit-log event for a change of a check item's unit quantity, holding the old and
 * new Quantity with their Unit. Alongside these it keeps the usual check, outlet, client, tenant
 * user, sales location, item, action type, parent and target check, metadata and Incremental
 * fields. It is created through the constructor or filled by protobuf-net, and every property has
 * a private setter, so its state is fixed after construction.
 */
using Weltetor.Wildcat.Shared.AuditLogs.Models.Checks;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using Unit = Weltetor.Wildcat.Shared.ValueObjects.Unit;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Checks;

[ProtoContract]
public class CheckItemUnitQuantityChangedAuditLogEvent : ICheckAuditLogEvent
{
    /// <summary>
    /// originalItem is the only optional parameter: callers may omit it, and JSON without that
    /// property yields null.
    /// </summary>
    [JsonConstructor]
    public CheckItemUnitQuantityChangedAuditLogEvent(
        Guid? clientId,
        Guid checkId,
        Guid outletId,
        Quantity oldUnitQuantity,
        Quantity newUnitQuantity,
        Unit unit,
        Guid tenantUserId,
        SalesLocationInfoWithName salesLocation,
        List<CheckItem> items,
        CheckActionTypes actionType,
        Guid? parentCheckId,
        Guid? targetCheckId,
        AuditLogMetadata auditLogMetadata,
        DateTime sourceModified,
        DateTime timestamp,
        Incremental incremental,
        CheckItem? originalItem = null)
        : this()
    {
        ClientId = clientId;
        CheckId = checkId;
        OutletId = outletId;
        OldUnitQuantity = oldUnitQuantity;
        NewUnitQuantity = newUnitQuantity;
        Unit = unit;
        TenantUserId = tenantUserId;
        SalesLocation = salesLocation;
        Items = items;
        ActionType = actionType;
        ParentCheckId = parentCheckId;
        TargetCheckId = targetCheckId;
        AuditLogMetadata = auditLogMetadata;
        SourceModified = sourceModified;
        Timestamp = timestamp;
        Incremental = incremental;
        OriginalItem = originalItem;
    }

    /// <summary>
    /// Used by protobuf-net to create an instance before it fills the tagged properties.
    /// </summary>
    private CheckItemUnitQuantityChangedAuditLogEvent()
    {
    }

    [ProtoMember(1)]
    public Guid? ClientId { get; private set; }

    [ProtoMember(2)]
    public Guid CheckId { get; private set; }

    [ProtoMember(3)]
    public Guid OutletId { get; private set; }

    /// <summary>
    /// Tags 4 to 6 hold the old value, the new value and the Unit together; none is checked against
    /// the others, so old may equal new.
    /// </summary>
    [ProtoMember(4)]
    public Quantity OldUnitQuantity { get; private set; }

    [ProtoMember(5)]
    public Quantity NewUnitQuantity { get; private set; }

    [ProtoMember(6)]
    public Unit Unit { get; private set; }

    [ProtoMember(7)]
    public Guid TenantUserId { get; private set; }

    [ProtoMember(8)]
    public SalesLocationInfoWithName SalesLocation { get; private set; }

    [ProtoMember(9)]
    public List<CheckItem> Items { get; private set; } = null!;

    [ProtoMember(10)]
    public CheckActionTypes ActionType { get; private set; }

    [ProtoMember(11)]
    public Guid? ParentCheckId { get; private set; }

    [ProtoMember(12)]
    public Guid? TargetCheckId { get; private set; }

    [ProtoMember(13)]
    public AuditLogMetadata AuditLogMetadata { get; private set; } = null!;

    [ProtoMember(14)]
    public DateTime SourceModified { get; private set; }

    [ProtoMember(15)]
    public DateTime Timestamp { get; private set; }

    [ProtoMember(16)]
    public Incremental Incremental { get; private set; }

    /// <summary>
    /// Nullable and last in tag order, so data written without tag 17 reads back with this left
    /// null.
    /// </summary>
    [ProtoMember(17)]
    public CheckItem? OriginalItem { get; private set; }

    /// <summary>
    /// Returns the constant 1.4 for every instance.
    /// </summary>
    public Version GetDtoVersion()
    {
        return new Version(1, 4);
    }
}
