/*
 * Captures an edit of a check item's kitchen message, holding the old and new text alongside the
 * check, outlet, user, sales location, current items and audit metadata. It follows the same shape
 * as the other check item events but has no OriginalItem. Its constructor therefore takes exactly
 * twelve arguments and fills twelve properties.
 */
using ProtoBuf;
using Newtonsoft.Json;
using Weltetor.Wildcat.Shared.ValueObjects;
using Weltetor.Wildcat.Shared.AuditLogs.Models.Checks;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Checks;

[ProtoContract]
public class CheckItemKitchenMessageUpdatedAuditLogEvent : ICheckAuditLogEvent
{
    [JsonConstructor]
    public CheckItemKitchenMessageUpdatedAuditLogEvent(
        Guid outletId,
        Guid checkId,
        string oldMessage,
        string newMessage,
        Guid? clientId,
        Guid tenantUserId,
        SalesLocationInfoWithName salesLocation,
        List<CheckItem> items,
        AuditLogMetadata auditLogMetadata,
        DateTime sourceModified,
        DateTime timestamp,
        Incremental incremental)
    {
        OutletId = outletId;
        CheckId = checkId;
        OldMessage = oldMessage;
        NewMessage = newMessage;
        ClientId = clientId;
        TenantUserId = tenantUserId;
        SalesLocation = salesLocation;
        Items = items;
        AuditLogMetadata = auditLogMetadata;
        SourceModified = sourceModified;
        Timestamp = timestamp;
        Incremental = incremental;
    }

    private CheckItemKitchenMessageUpdatedAuditLogEvent()
    {
        // constructor for mongo
    }

    /// <summary>
    /// Protobuf tags 1 to 12 identify these fields on the wire. Renumbering or reusing a tag makes
    /// previously written events read into the wrong property.
    /// </summary>
    [ProtoMember(1)] public Guid OutletId { get; private set; }
    [ProtoMember(2)] public Guid CheckId { get; private set; }
    /// <summary>
    /// Both messages are assigned without any checks, so null or empty text passes straight into
    /// the stored event.
    /// </summary>
    [ProtoMember(3)] public string OldMessage { get; private set; }
    [ProtoMember(4)] public string NewMessage { get; private set; }

    [ProtoMember(5)] public Guid? ClientId { get; private set; }
    [ProtoMember(6)] public Guid TenantUserId { get; private set; }

    [ProtoMember(7)] public SalesLocationInfoWithName SalesLocation { get; private set; }

    [ProtoMember(8)] public List<CheckItem> Items { get; private set; }

    [ProtoMember(9)] public AuditLogMetadata AuditLogMetadata { get; private set; }

    [ProtoMember(10)] public DateTime SourceModified { get; set; }

    [ProtoMember(11)] public DateTime Timestamp { get; private set; }

    [ProtoMember(12)] public Incremental Incremental { get; private set; }

    public Version GetDtoVersion()
    {
        return new Version(1,4);
    }
}
