/*
 * Describes an audit-log event for a check item split into several items, keeping both the
 * resulting Items and the OriginalItem they came from. It also holds the check, outlet, client,
 * tenant user, sales location and Incremental value. Values enter through the constructor or
 * through protobuf-net deserialization, and only SourceModified can be changed afterwards.
 */
using Weltetor.Wildcat.Shared.AuditLogs.Models.Checks;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using MediatR;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Checks;

[ProtoContract]
public class CheckItemSplitAuditLogEvent : ICheckAuditLogEvent
{
    [JsonConstructor]
    public CheckItemSplitAuditLogEvent(
        Guid? clientId,
        Guid checkId,
        Guid outletId,
        Guid tenantUserId,
        SalesLocationInfoWithName salesLocation,
        List<CheckItem> items,
        CheckItem originalItem,
        AuditLogMetadata auditLogMetadata,
        DateTime sourceModified,
        DateTime timestamp,
        Incremental incremental)
        : this()
    {
        ClientId = clientId;
        CheckId = checkId;
        OutletId = outletId;
        TenantUserId = tenantUserId;
        SalesLocation = salesLocation;
        Items = items;
        OriginalItem = originalItem;
        AuditLogMetadata = auditLogMetadata;
        SourceModified = sourceModified;
        Timestamp = timestamp;
        Incremental = incremental;
    }

    /// <summary>
    /// Lets protobuf-net create an empty instance before it assigns tags 1 to 11; the public
    /// constructor chains here too.
    /// </summary>
    private CheckItemSplitAuditLogEvent()
    {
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
    public SalesLocationInfoWithName SalesLocation { get; private set; }

    /// <summary>
    /// null! only silences nullable warnings; an instance built through the private constructor
    /// keeps this null until it is assigned.
    /// </summary>
    [ProtoMember(6)]
    public List<CheckItem> Items { get; private set; } = null!;

    [ProtoMember(7)]
    public CheckItem OriginalItem { get; private set; } = null!;

    [ProtoMember(8)]
    public AuditLogMetadata AuditLogMetadata { get; private set; } = null!;

    [ProtoMember(9)]
    public DateTime SourceModified { get; set; }

    [ProtoMember(10)]
    public DateTime Timestamp { get; private set; }

    [ProtoMember(11)]
    public Incremental Incremental { get; private set; }

    /// <summary>
    /// Returns the constant 1.4, independent of the instance's data.
    /// </summary>
    public Version GetDtoVersion()
    {
        return new Version(1, 4);
    }
}
