/*
 * Records the creation of a tax with its value and the outlets it applies to, as an audit-log
 * event that can be read back from JSON or protobuf.
 */
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Taxes;

[ProtoContract]
public class TaxCreatedAuditLogEvent : ITaxAuditLogEvent
{
    [JsonConstructor]
    public TaxCreatedAuditLogEvent(
        Guid taxId,
        Guid tenantId,
        TaxValue taxValue,
        IReadOnlyCollection<Guid> outletIds,
        AuditLogMetadata auditLogMetadata,
        DateTime sourceModified)
    {
        TaxId = taxId;
        TenantId = tenantId;
        TaxValue = taxValue;
        OutletIds = outletIds;
        AuditLogMetadata = auditLogMetadata;
        SourceModified = sourceModified;
    }

    private TaxCreatedAuditLogEvent()
    {
    }

    [ProtoMember(1)]
    public Guid TaxId { get; private set; }

    [ProtoMember(2)]
    public Guid TenantId { get; private set; }

    [ProtoMember(3)]
    public TaxValue TaxValue { get; private set; }

    [ProtoMember(4)]
    public AuditLogMetadata AuditLogMetadata { get; private set; }

    [ProtoMember(5)]
    public DateTime SourceModified { get; set; }

    /// <summary>
    /// Tag 6 follows SourceModified's tag 5, although OutletIds comes earlier in the constructor;
    /// only tag numbers matter on the wire, so they must stay as they are.
    /// </summary>
    [ProtoMember(6)]
    public IReadOnlyCollection<Guid> OutletIds { get; private set; }

    public Version GetDtoVersion()
    {
        return new Version(1, 2);
    }
}
