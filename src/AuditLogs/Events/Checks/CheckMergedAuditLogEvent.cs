/*
 * Describes an audit-log event for a check merge, carrying CheckId and SourceCheckId, the current
 * SalesLocation and a SalesLocationFrom, the items, the action type, metadata, timestamps and an
 * Incremental value. Instances come from the constructor or from protobuf-net and cannot be
 * modified afterwards, since every setter is private.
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
public class CheckMergedAuditLogEvent : ICheckAuditLogEvent
{
    /// <summary>
    /// Parameter order differs from the tag order below. Newtonsoft matches parameters by name, so
    /// only the names matter for JSON, while protobuf-net relies solely on the tag numbers.
    /// </summary>
    [JsonConstructor]
    public CheckMergedAuditLogEvent(
        Guid outletId,
        Guid tenantUserId,
        Guid checkId,
        Guid sourceCheckId,
        Guid? clientId,
        SalesLocationInfoWithName salesLocation,
        List<CheckItem> items,
        AuditLogMetadata auditLogMetadata,
        DateTime sourceModified,
        DateTime timestamp,
        Incremental incremental,
        CheckActionTypes checkActionType,
        SalesLocationInfoWithName salesLocationFrom)
        : this()
    {
        OutletId = outletId;
        TenantUserId = tenantUserId;
        CheckId = checkId;
        SourceCheckId = sourceCheckId;
        ClientId = clientId;
        SalesLocation = salesLocation;
        Items = items;
        AuditLogMetadata = auditLogMetadata;
        SourceModified = sourceModified;
        Timestamp = timestamp;
        Incremental = incremental;
        CheckActionType = checkActionType;
        SalesLocationFrom = salesLocationFrom;
    }

    /// <summary>
    /// Needed by protobuf-net to create an instance before it fills the tags.
    /// </summary>
    private CheckMergedAuditLogEvent()
    {
    }

    [ProtoMember(1)]
    public Guid OutletId { get; private set; }

    [ProtoMember(2)]
    public Guid TenantUserId { get; private set; }

    [ProtoMember(3)]
    public Guid CheckId { get; private set; }

    /// <summary>
    /// CheckId and SourceCheckId share the Guid type, so swapped arguments compile and go
    /// unnoticed.
    /// </summary>
    [ProtoMember(4)]
    public Guid SourceCheckId { get; private set; }

    [ProtoMember(5)]
    public Guid? ClientId { get; private set; }

    [ProtoMember(6)]
    public SalesLocationInfoWithName SalesLocation { get; private set; }

    [ProtoMember(7)]
    public List<CheckItem> Items { get; private set; } = null!;

    [ProtoMember(8)]
    public AuditLogMetadata AuditLogMetadata { get; private set; } = null!;

    [ProtoMember(9)]
    public DateTime SourceModified { get; private set; }

    [ProtoMember(10)]
    public DateTime Timestamp { get; private set; }

    [ProtoMember(11)]
    public Incremental Incremental { get; private set; }

    [ProtoMember(12)]
    public CheckActionTypes CheckActionType { get; private set; }

    [ProtoMember(13)]
    public SalesLocationInfoWithName SalesLocationFrom { get; private set; }

    /// <summary>
    /// Returns the constant 1.6 for every instance.
    /// </summary>
    public Version GetDtoVersion()
    {
        return new Version(1, 6);
    }
}
