/*
 * Describes an audit-log event for moving a check between sales locations, storing
 * SalesLocationFrom and SalesLocationTo next to a separate SalesLocation. It also keeps the
 * outlet, check, client and tenant user ids, the items, metadata, timestamps and an Incremental
 * value. The public constructor is the JSON entry point, and the private one serves protobuf-net.
 */
using Weltetor.Wildcat.Shared.AuditLogs.Models.Checks;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using MediatR;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Checks;

[ProtoContract]
public class CheckMovedAuditLogEvent : ICheckAuditLogEvent
{
    /// <summary>
    /// The three sales-location parameters share a type, so the compiler does not check their
    /// order; JSON binds them by name, which avoids mix-ups there.
    /// </summary>
    [JsonConstructor]
    public CheckMovedAuditLogEvent(
        Guid outletId,
        Guid checkId,
        Guid tenantUserId,
        SalesLocationInfoWithName salesLocationFrom,
        SalesLocationInfoWithName salesLocationTo,
        Guid? clientId,
        SalesLocationInfoWithName salesLocation,
        List<CheckItem> items,
        AuditLogMetadata auditLogMetadata,
        DateTime sourceModified,
        DateTime timestamp,
        Incremental incremental)
        : this()
    {
        OutletId = outletId;
        CheckId = checkId;
        TenantUserId = tenantUserId;
        SalesLocationFrom = salesLocationFrom;
        SalesLocationTo = salesLocationTo;
        ClientId = clientId;
        SalesLocation = salesLocation;
        Items = items;
        AuditLogMetadata = auditLogMetadata;
        SourceModified = sourceModified;
        Timestamp = timestamp;
        Incremental = incremental;
    }

    private CheckMovedAuditLogEvent()
    {
    }

    /// <summary>
    /// Tag numbers are the wire identity of each field; changing them breaks events that were
    /// already serialized.
    /// </summary>
    [ProtoMember(1)]
    public Guid OutletId { get; private set; }

    [ProtoMember(2)]
    public Guid CheckId { get; private set; }

    [ProtoMember(3)]
    public Guid TenantUserId { get; private set; }

    [ProtoMember(4)]
    public SalesLocationInfoWithName SalesLocationFrom { get; private set; }

    [ProtoMember(5)]
    public SalesLocationInfoWithName SalesLocationTo { get; private set; }

    [ProtoMember(6)]
    public Guid? ClientId { get; private set; }

    [ProtoMember(7)]
    public SalesLocationInfoWithName SalesLocation { get; private set; }

    [ProtoMember(8)]
    public List<CheckItem> Items { get; private set; } = null!;

    [ProtoMember(9)]
    public AuditLogMetadata AuditLogMetadata { get; private set; } = null!;

    /// <summary>
    /// This setter is public, so the value can be reassigned after construction while the rest stay
    /// fixed.
    /// </summary>
    [ProtoMember(10)]
    public DateTime SourceModified { get; set; }

    [ProtoMember(11)]
    public DateTime Timestamp { get; private set; }

    [ProtoMember(12)]
    public Incremental Incremental { get; private set; }

    /// <summary>
    /// Returns the constant 1.4.
    /// </summary>
    public Version GetDtoVersion()
    {
        return new Version(1, 4);
    }
}
