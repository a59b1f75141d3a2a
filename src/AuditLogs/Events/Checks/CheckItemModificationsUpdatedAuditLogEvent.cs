/*
 * Logs a change to a check item's modification list, keeping the complete old and new
 * ProductModification lists rather than a difference between them. The constructor sets every
 * property once, and afterwards only SourceModified can be reassigned. The private constructor
 * lets a deserializer create an empty instance and fill it through the private setters.
 */
using ProtoBuf;
using Newtonsoft.Json;
using Weltetor.Wildcat.Shared.ValueObjects;
using Weltetor.Wildcat.Shared.AuditLogs.Models.Checks;
using Weltetor.Wildcat.Shared.ValueObjects.Sales;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Checks;

[ProtoContract]
public class CheckItemModificationsUpdatedAuditLogEvent : ICheckAuditLogEvent
{
    /// <summary>
    /// Both lists are stored by reference. If a caller later mutates a list it passed in, the
    /// contents this event holds change too.
    /// </summary>
    [JsonConstructor]
    public CheckItemModificationsUpdatedAuditLogEvent(
        Guid outletId,
        Guid checkId,
        Guid tenantUserId,
        List<ProductModification> oldMods,
        List<ProductModification> newMods,
        Guid? clientId,
        SalesLocationInfoWithName salesLocation,
        List<CheckItem> items,
        AuditLogMetadata auditLogMetadata,
        DateTime sourceModified,
        DateTime timestamp,
        Incremental incremental,
        CheckItem? originalItem = null)
    {
        OutletId = outletId;
        CheckId = checkId;
        TenantUserId = tenantUserId;
        OldMods = oldMods;
        NewMods = newMods;
        ClientId = clientId;
        SalesLocation = salesLocation;
        Items = items;
        AuditLogMetadata = auditLogMetadata;
        SourceModified = sourceModified;
        Timestamp = timestamp;
        Incremental = incremental;
        OriginalItem = originalItem;
    }

    private CheckItemModificationsUpdatedAuditLogEvent()
    {
        //constructor for mongo
    }

    [ProtoMember(1)] public Guid OutletId { get; private set; }
    [ProtoMember(2)] public Guid CheckId { get; private set; }
    /// <summary>
    /// TenantUserId is tag 3 here but tag 6 in the discount and kitchen-message events. Tags are
    /// chosen per class and cannot be assumed to match across these events.
    /// </summary>
    [ProtoMember(3)] public Guid TenantUserId { get; private set; }

    [ProtoMember(4)] public List<ProductModification> OldMods { get; private set; }
    [ProtoMember(5)] public List<ProductModification> NewMods { get; private set; }

    [ProtoMember(6)] public Guid? ClientId { get; private set; }

    [ProtoMember(7)] public SalesLocationInfoWithName SalesLocation { get; private set; }

    [ProtoMember(8)] public List<CheckItem> Items { get; private set; }

    [ProtoMember(9)] public AuditLogMetadata AuditLogMetadata { get; private set; }

    [ProtoMember(10)] public DateTime SourceModified { get; set; }

    [ProtoMember(11)] public DateTime Timestamp { get; private set; }

    [ProtoMember(12)] public Incremental Incremental { get; private set; }

    [ProtoMember(13)] public CheckItem? OriginalItem { get; private set; }

    public Version GetDtoVersion()
    {
        return new Version(1,4);
    }
}
