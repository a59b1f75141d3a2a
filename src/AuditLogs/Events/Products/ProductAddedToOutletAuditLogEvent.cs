/*
 * Records that a product was added to one outlet as an immutable audit-log event that can travel
 * as JSON or protobuf. Newtonsoft rebuilds it through the annotated constructor, matching
 * parameter names to JSON properties. protobuf-net uses the private constructor and fills members
 * by their tag numbers.
 */
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Products;

[ProtoContract]
public class ProductAddedToOutletAuditLogEvent : IAuditLogEvent
{
    [JsonConstructor]
    public ProductAddedToOutletAuditLogEvent(
        Guid productId,
        Guid tenantId,
        Guid outletId,
        string productName,
        LocalizedString localizedProductNames,
        AuditLogMetadata auditLogMetadata,
        DateTime sourceModified)
    {
        ProductId = productId;
        TenantId = tenantId;
        OutletId = outletId;
        ProductName = productName;
        LocalizedProductNames = localizedProductNames;
        AuditLogMetadata = auditLogMetadata;
        SourceModified = sourceModified;
    }

    /// <summary>
    /// Lets protobuf-net create an empty instance before it sets each tagged member through the
    /// private setters.
    /// </summary>
    private ProductAddedToOutletAuditLogEvent()
    {
    }

    [ProtoMember(1)]
    public Guid ProductId { get; private set; }

    [ProtoMember(2)]
    public Guid TenantId { get; private set; }

    [ProtoMember(3)]
    public Guid OutletId { get; private set; }

    [ProtoMember(4)]
    public string ProductName { get; private set; }

    [ProtoMember(5)]
    public LocalizedString LocalizedProductNames { get; private set; }

    [ProtoMember(6)]
    public AuditLogMetadata AuditLogMetadata { get; private set; }

    /// <summary>
    /// Unlike the other members, this setter is public, so the value can be changed after
    /// construction.
    /// </summary>
    [ProtoMember(7)]
    public DateTime SourceModified { get; set; }

    public Version GetDtoVersion()
    {
        return new Version(1, 0);
    }
}
