/*
 * Describes an audit-log event for a canceled check payment, identified by CheckPaymentId. It also
 * carries the check, outlet, client and tenant user ids, the sales location, the items, metadata,
 * timestamps and an Incremental value. It is built by its constructor and serialized through
 * Newtonsoft or protobuf-net, and only SourceModified can change afterwards.
 */
using Weltetor.Wildcat.Shared.AuditLogs.Models.Checks;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using MediatR;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Checks;

[ProtoContract]
public class CheckPaymentCanceledAuditLogEvent : ICheckAuditLogEvent
{
    /// <summary>
    /// No argument is validated: a null items list or a Guid.Empty id is stored as given.
    /// </summary>
    [JsonConstructor]
    public CheckPaymentCanceledAuditLogEvent(
        Guid outletId,
        Guid checkId,
        Guid tenantUserId,
        Guid checkPaymentId,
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
        CheckPaymentId = checkPaymentId;
        ClientId = clientId;
        SalesLocation = salesLocation;
        Items = items;
        AuditLogMetadata = auditLogMetadata;
        SourceModified = sourceModified;
        Timestamp = timestamp;
        Incremental = incremental;
    }

    /// <summary>
    /// protobuf-net creates instances through this constructor before it assigns tags 1 to 11.
    /// </summary>
    private CheckPaymentCanceledAuditLogEvent()
    {
    }

    [ProtoMember(1)]
    public Guid OutletId { get; private set; }

    [ProtoMember(2)]
    public Guid CheckId { get; private set; }

    [ProtoMember(3)]
    public Guid TenantUserId { get; private set; }

    [ProtoMember(4)]
    public Guid CheckPaymentId { get; private set; }

    [ProtoMember(5)]
    public Guid? ClientId { get; private set; }

    [ProtoMember(6)]
    public SalesLocationInfoWithName SalesLocation { get; private set; }

    /// <summary>
    /// The list is held by reference, so changes made through it after construction appear in the
    /// event.
    /// </summary>
    [ProtoMember(7)]
    public List<CheckItem> Items { get; private set; } = null!;

    [ProtoMember(8)]
    public AuditLogMetadata AuditLogMetadata { get; private set; } = null!;

    [ProtoMember(9)]
    public DateTime SourceModified { get; set; }

    [ProtoMember(10)]
    public DateTime Timestamp { get; private set; }

    [ProtoMember(11)]
    public Incremental Incremental { get; private set; }

    /// <summary>
    /// Returns the constant 1.2 for every instance.
    /// </summary>
    public Version GetDtoVersion()
    {
        return new Version(1, 2);
    }
}
