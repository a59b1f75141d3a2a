/*
 * Captures a variant's price change as an audit-log event that can be serialized to JSON or
 * protobuf. It holds the price before and after, the product and variant names with their
 * localized forms, and the outlets concerned. Instances are filled once, either through the JSON
 * constructor or by protobuf-net via the private constructor, and no setter here is public.
 */
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Products;

[ProtoContract]
public class ProductPriceUpdatedAuditLogEvent : IAuditLogEvent
{
    [JsonConstructor]
    public ProductPriceUpdatedAuditLogEvent(
        Guid productId,
        Guid variantId,
        Guid tenantId,
        PricePerUnitMoney priceBefore,
        PricePerUnitMoney priceAfter,
        string productName,
        string variantName,
        AuditLogMetadata auditLogMetadata,
        DateTime sourceModified,
        LocalizedString localizedProductNames,
        LocalizedString localizedVariantNames,
        IReadOnlyCollection<Guid> outletIds)
    {
        // The caller's collection is kept by reference, not copied, so changes made to it through
        // another reference show up here; a null argument stays null.
        OutletIds = outletIds;
        ProductId = productId;
        VariantId = variantId;
        TenantId = tenantId;
        PriceBefore = priceBefore;
        PriceAfter = priceAfter;
        ProductName = productName;
        VariantName = variantName;
        AuditLogMetadata = auditLogMetadata;
        SourceModified = sourceModified;
        LocalizedProductNames = localizedProductNames;
        LocalizedVariantNames = localizedVariantNames;
    }

    private ProductPriceUpdatedAuditLogEvent()
    {
    }

    /// <summary>
    /// Tag numbers, not declaration order, decide the protobuf wire layout; renumbering or reusing
    /// one breaks reading events stored earlier.
    /// </summary>
    [ProtoMember(1)]
    public Guid ProductId { get; private set; }

    [ProtoMember(2)]
    public Guid VariantId { get; private set; }

    [ProtoMember(3)]
    public Guid TenantId { get; private set; }

    [ProtoMember(4)]
    public PricePerUnitMoney PriceBefore { get; private set; }

    [ProtoMember(5)]
    public PricePerUnitMoney PriceAfter { get; private set; }

    [ProtoMember(6)]
    public string ProductName { get; private set; }

    [ProtoMember(7)]
    public string VariantName { get; private set; }

    [ProtoMember(8)]
    public AuditLogMetadata AuditLogMetadata { get; private set; }

    [ProtoMember(9)]
    public DateTime SourceModified { get; private set; }

    [ProtoMember(10)]
    public LocalizedString LocalizedProductNames { get; private set; }

    [ProtoMember(11)]
    public LocalizedString LocalizedVariantNames { get; private set; }

    [ProtoMember(12)]
    public IReadOnlyCollection<Guid> OutletIds { get; private set; }

    public Version GetDtoVersion()
    {
        // A constant 1.3 for every instance, independent of the data the event carries.
        return new Version(1, 3);
    }
}
