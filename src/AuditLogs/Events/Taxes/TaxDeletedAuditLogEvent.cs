/*
 * Records the deletion of a tax, keeping its tax value and outlet ids, as an audit-log event.
 * Newtonsoft builds it through the JSON constructor and protobuf-net through the private one.
 */
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Taxes;

[ProtoContract]
public class TaxDeletedAuditLogEvent : ITaxAuditLogEvent
{
    [JsonConstructor]
    public TaxDeletedAuditLogEvent(Guid taxId,
        Guid tenantId,
        TaxValue taxValue,
        IReadOnlyCollection<Guid> outletIds,
        AuditLogMetadata auditLogMetadata,
        DateTime sourceModified)
    {
        TaxId = taxId;
        TenantId = tenantId;
        TaxValue = taxValue;
        // Stored by reference, so the event sees later changes to the caller's collection; a null
        // argument stays null.
        OutletIds = outletIds;
        AuditLogMetadata = auditLogMetadata;
        SourceModified = sourceModified;
    }

    private TaxDeletedAuditLogEvent()
    {
    }

    [ProtoMember(1)]
    public Guid TaxId { get; private set; }

    [ProtoMember(2)]
    public Guid TenantId { get; private set; }

    [ProtoMember(3)]
    public TaxValue TaxValue { get; private set; }

    [ProtoMember(4)]
    public IReadOnlyCollection<Guid> OutletIds { get; private set; }

    [ProtoMember(5)]
    public AuditLogMetadata AuditLogMetadata { get; private set; }

    [ProtoMember(6)]
    public DateTime SourceModified { get; set; }

    public Version GetDtoVersion()
    {
        // Constant 1.1, the same for every instance.
        return new Version(1, 1);
    }
}
