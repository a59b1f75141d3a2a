/*
 * Records a tax value change as an audit-log event holding both the new and the old value plus the
 * outlets involved. It is built once, through the JSON constructor or by protobuf-net via the
 * private constructor.
 */
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Taxes;

[ProtoContract]
public class TaxChangedAuditLogEvent : ITaxAuditLogEvent
{
    [JsonConstructor]
    public TaxChangedAuditLogEvent(
        Guid taxId,
        Guid tenantId,
        TaxValue newTaxValue,
        TaxValue oldTaxValue,
        IReadOnlyCollection<Guid> outletIds,
        AuditLogMetadata auditLogMetadata,
        DateTime sourceModified)
    {
        TaxId = taxId;
        TenantId = tenantId;
        // New is stored before old here and in tags 3 and 4. Swapping the arguments at a call site
        // still compiles because both share one type, but it reverses the recorded change.
        NewTaxValue = newTaxValue;
        OldTaxValue = oldTaxValue;
        OutletIds = outletIds;
        AuditLogMetadata = auditLogMetadata;
        SourceModified = sourceModified;
    }

    private TaxChangedAuditLogEvent()
    {
    }

    [ProtoMember(1)]
    public Guid TaxId { get; private set; }

    [ProtoMember(2)]
    public Guid TenantId { get; private set; }

    [ProtoMember(3)]
    public TaxValue NewTaxValue { get; private set; }

    [ProtoMember(4)]
    public TaxValue OldTaxValue { get; private set; }

    [ProtoMember(5)]
    public IReadOnlyCollection<Guid> OutletIds { get; private set; }

    [ProtoMember(6)]
    public AuditLogMetadata AuditLogMetadata { get; private set; }

    [ProtoMember(7)]
    public DateTime SourceModified { get; set; }

    public Version GetDtoVersion()
    {
        return new Version(1, 1);
    }
}
