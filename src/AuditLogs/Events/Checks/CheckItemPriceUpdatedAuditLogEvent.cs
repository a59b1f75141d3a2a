/*
 * Records a unit price change on a check item as old and new PricePerUnitMoney values. It carries
 * the check's identifiers, sales location, item list, audit metadata and an optional OriginalItem.
 * Everything is fixed at construction except SourceModified. The private constructor lets a
 * deserializer build the object and then set the private setters.
 */
using ProtoBuf;
using Newtonsoft.Json;
using Weltetor.Wildcat.Shared.ValueObjects;
using Weltetor.Wildcat.Shared.AuditLogs.Models.Checks;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Checks;

[ProtoContract]
public class CheckItemPriceUpdatedAuditLogEvent : ICheckAuditLogEvent
{
    /// <summary>
    /// Here outletId is followed by tenantUserId and then checkId, which differs from the discount
    /// event. All three are Guid, so passing them in the wrong order compiles without error and
    /// stores the ids in the wrong properties.
    /// </summary>
    [JsonConstructor]
    public CheckItemPriceUpdatedAuditLogEvent(
        Guid outletId,
        Guid tenantUserId,
        Guid checkId,
        PricePerUnitMoney oldPrice,
        PricePerUnitMoney newPrice,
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
        TenantUserId = tenantUserId;
        CheckId = checkId;
        OldPrice = oldPrice;
        NewPrice = newPrice;
        ClientId = clientId;
        SalesLocation = salesLocation;
        Items = items;
        AuditLogMetadata = auditLogMetadata;
        SourceModified = sourceModified;
        Timestamp = timestamp;
        Incremental = incremental;
        OriginalItem = originalItem;
    }

    private CheckItemPriceUpdatedAuditLogEvent()
    {
        // constructor for mongo
    }

    [ProtoMember(1)] public Guid OutletId { get; private set; }
    [ProtoMember(2)] public Guid TenantUserId { get; private set; }
    [ProtoMember(3)] public Guid CheckId { get; private set; }

    /// <summary>
    /// OldPrice and NewPrice are stored exactly as given, with no check that they differ.
    /// </summary>
    [ProtoMember(4)] public PricePerUnitMoney OldPrice { get; private set; }

    [ProtoMember(5)] public PricePerUnitMoney NewPrice { get; private set; }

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
