/*
 * Describes an audit-log event for items removed from a check. It carries the check, outlet,
 * client and tenant user ids, the sales location, the items, the parent and target check ids, and
 * Incremental values for both the check and the target check. It is built once by its constructor
 * and read back through Newtonsoft JSON or protobuf-net.
 */
using Weltetor.Wildcat.Shared.AuditLogs.Models.Checks;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using MediatR;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Checks;

[ProtoContract]
public class CheckItemRemovedAuditLogEvent : ICheckAuditLogEvent
{
    /// <summary>
    /// Newtonsoft binds JSON properties to these parameters by name, so renaming a parameter leaves
    /// its property at the default on read. No argument is checked, and the items list is kept by
    /// reference.
    /// </summary>
    [JsonConstructor]
    public CheckItemRemovedAuditLogEvent(
        Guid? clientId,
        Guid checkId,
        Guid outletId,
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
        Incremental targetCheckIncremental)
        : this()
    {
        ClientId = clientId;
        CheckId = checkId;
        OutletId = outletId;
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
        TargetCheckIncremental = targetCheckIncremental;
    }

    /// <summary>
    /// protobuf-net creates instances through this constructor and then fills the tagged properties
    /// directly; the public constructor also chains here first.
    /// </summary>
    private CheckItemRemovedAuditLogEvent()
    {
    }

    /// <summary>
    /// Tag numbers identify fields on the wire, so changing one breaks reading of events that were
    /// already serialized.
    /// </summary>
    [ProtoMember(1)]
    public Guid? ClientId { get; private set; }

    [ProtoMember(2)]
    public Guid CheckId { get; private set; }

    [ProtoMember(3)]
    public Guid OutletId { get; private set; }

    [ProtoMember(4)]
    public Guid TenantUserId { get; private set; }

    [ProtoMember(5)]
    public SalesLocationInfoWithName SalesLocation { get; private set; }

    [ProtoMember(6)]
    public List<CheckItem> Items { get; private set; } = null!;

    [ProtoMember(7)]
    public CheckActionTypes ActionType { get; private set; }

    [ProtoMember(8)]
    public Guid? ParentCheckId { get; private set; }

    [ProtoMember(9)]
    public Guid? TargetCheckId { get; private set; }

    [ProtoMember(10)]
    public AuditLogMetadata AuditLogMetadata { get; private set; } = null!;

    /// <summary>
    /// Unlike its neighbours this setter is public, so the value can be changed after construction.
    /// </summary>
    [ProtoMember(11)]
    public DateTime SourceModified { get; set; }

    [ProtoMember(12)]
    public DateTime Timestamp { get; private set; }

    [ProtoMember(13)]
    public Incremental Incremental { get; private set; }

    [ProtoMember(14)]
    public Incremental TargetCheckIncremental { get; private set; }

    public Version GetDtoVersion()
    {
        return new Version(1, 5);
    }
}
