/*
 * Records one change to a check item's discount as a serializable event, keeping the old and new
 * Discount alongside the check, outlet, user, sales location, item list and audit metadata. The
 * public constructor fills every property. The private constructor leaves them at their defaults
 * so a deserializer can populate them through the private setters. The ProtoMember tags fix each
 * property's protobuf field number, so renumbering one makes stored events read into the wrong
 * property.
 */
using ProtoBuf;
using Newtonsoft.Json;
using Weltetor.Wildcat.Shared.ValueObjects;
using Weltetor.Wildcat.Shared.AuditLogs.Models.Checks;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Checks;

[ProtoContract]
public class CheckItemDiscountUpdatedAuditLogEvent : ICheckAuditLogEvent
{
    /// <summary>
    /// Newtonsoft matches JSON properties to these parameters by name, so renaming a parameter
    /// stops the matching value from being read back. originalItem may be left out, and the
    /// property then stays null.
    /// </summary>
    [JsonConstructor]
    public CheckItemDiscountUpdatedAuditLogEvent(
        Guid outletId,
        Guid checkId,
        Discount oldDiscount,
        Discount newDiscount,
        Guid? clientId,
        Guid tenantUserId,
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
        OldDiscount = oldDiscount;
        NewDiscount = newDiscount;
        ClientId = clientId;
        TenantUserId = tenantUserId;
        SalesLocation = salesLocation;
        Items = items;
        AuditLogMetadata = auditLogMetadata;
        SourceModified = sourceModified;
        Timestamp = timestamp;
        Incremental = incremental;
        OriginalItem = originalItem;
    }

    private CheckItemDiscountUpdatedAuditLogEvent()
    {
        // constructor for mongo
    }

    [ProtoMember(1)] public Guid OutletId { get; private set; }
    [ProtoMember(2)] public Guid CheckId { get; private set; }

    [ProtoMember(3)] public Discount OldDiscount { get; private set; }

    [ProtoMember(4)] public Discount NewDiscount { get; private set; }

    [ProtoMember(5)] public Guid? ClientId { get; private set; }
    [ProtoMember(6)] public Guid TenantUserId { get; private set; }

    [ProtoMember(7)] public SalesLocationInfoWithName SalesLocation { get; private set; }

    [ProtoMember(8)] public List<CheckItem> Items { get; private set; }

    [ProtoMember(9)] public AuditLogMetadata AuditLogMetadata { get; private set; }

    /// <summary>
    /// SourceModified is the only property here with a public setter, so it can be reassigned after
    /// construction while everything else stays as the constructor set it.
    /// </summary>
    [ProtoMember(10)] public DateTime SourceModified { get; set; }

    [ProtoMember(11)] public DateTime Timestamp { get; private set; }

    [ProtoMember(12)] public Incremental Incremental { get; private set; }

    [ProtoMember(13)] public CheckItem? OriginalItem { get; private set; }

    public Version GetDtoVersion()
    {
        return new Version(1,4);
    }
}
