/*
 * Records replacing the product on a check item. It keeps the old and new OrderedProduct together
 * with the price per unit and unit quantity on each side, so the full before and after state of
 * the line can be read from a single event. Shared context such as outlet, user, check, sales
 * location, items and audit metadata sits alongside it, and OriginalItem is optional. Outside
 * deserialization, the public constructor is the only way to set the privately set properties.
 */
using ProtoBuf;
using Newtonsoft.Json;
using Weltetor.Wildcat.Shared.ValueObjects;
using Weltetor.Wildcat.Shared.AuditLogs.Models.Checks;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Checks;

[ProtoContract]
public class CheckItemProductUpdatedAuditLogEvent : ICheckAuditLogEvent
{
    /// <summary>
    /// The constructor lists products before prices, but the protobuf tags put prices and
    /// quantities (4 to 7) before products (8 and 9). The tags decide the wire layout, not this
    /// order, and JSON binding goes by parameter name.
    /// </summary>
    [JsonConstructor]
    public CheckItemProductUpdatedAuditLogEvent(
        Guid outletId,
        Guid tenantUserId,
        Guid checkId,
        OrderedProduct oldProduct,
        OrderedProduct newProduct,
        Guid? clientId,
        SalesLocationInfoWithName salesLocation,
        List<CheckItem> items,
        PricePerUnitMoney oldPrice,
        Quantity oldUnitQuantity,
        PricePerUnitMoney newPrice,
        Quantity newUnitQuantity,
        AuditLogMetadata auditLogMetadata,
        DateTime sourceModified,
        DateTime timestamp,
        Incremental incremental,
        CheckItem? originalItem = null)
    {
        OutletId = outletId;
        TenantUserId = tenantUserId;
        CheckId = checkId;
        OldProduct = oldProduct;
        NewProduct = newProduct;
        ClientId = clientId;
        SalesLocation = salesLocation;
        Items = items;
        OldPrice = oldPrice;
        OldUnitQuantity = oldUnitQuantity;
        NewPrice = newPrice;
        NewUnitQuantity = newUnitQuantity;
        AuditLogMetadata = auditLogMetadata;
        SourceModified = sourceModified;
        Timestamp = timestamp;
        Incremental = incremental;
        OriginalItem = originalItem;
    }

    private CheckItemProductUpdatedAuditLogEvent()
    {
        // constructor for mongo
    }

    [ProtoMember(1)] public Guid OutletId { get; private set; }
    [ProtoMember(2)] public Guid TenantUserId { get; private set; }
    [ProtoMember(3)] public Guid CheckId { get; private set; }

    [ProtoMember(4)] public PricePerUnitMoney OldPrice { get; private set; }

    /// <summary>
    /// Each price is paired with its own unit quantity, and the old and new pairs are stored
    /// independently of each other.
    /// </summary>
    [ProtoMember(5)] public Quantity OldUnitQuantity { get; private set; }

    [ProtoMember(6)] public PricePerUnitMoney NewPrice { get; private set; }

    [ProtoMember(7)] public Quantity NewUnitQuantity { get; private set; }
    [ProtoMember(8)] public OrderedProduct OldProduct { get; private set; }

    [ProtoMember(9)] public OrderedProduct NewProduct { get; private set; }

    [ProtoMember(10)] public Guid? ClientId { get; private set; }

    [ProtoMember(11)] public SalesLocationInfoWithName SalesLocation { get; private set; }

    [ProtoMember(12)] public List<CheckItem> Items { get; private set; }
    [ProtoMember(13)] public AuditLogMetadata AuditLogMetadata { get; private set; }

    [ProtoMember(14)] public DateTime SourceModified { get; set; }

    [ProtoMember(15)] public DateTime Timestamp { get; private set; }

    [ProtoMember(16)] public Incremental Incremental { get; private set; }

    [ProtoMember(17)] public CheckItem? OriginalItem { get; private set; }

    public Version GetDtoVersion()
    {
        return new Version(1,4);
    }
}
