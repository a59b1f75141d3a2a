/*
 * Records a tax being attached to a single outlet, with the optional account, voucher tracking and
 * tax value used there. Newtonsoft builds the event through the annotated constructor and
 * protobuf-net through the private one.
 */
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Taxes;

[ProtoContract]
public class TaxAddedToOutletAuditLogEvent : ITaxAuditLogEvent
{
    [JsonConstructor]
    public TaxAddedToOutletAuditLogEvent(
        Guid taxId,
        Guid tenantId,
        Guid outletId,
        Guid? accountId,
        VoucherTracking voucherTracking,
        TaxValue taxValue,
        AuditLogMetadata auditLogMetadata,
        DateTime sourceModified)
    {
        TaxId = taxId;
        TenantId = tenantId;
        OutletId = outletId;
        AccountId = accountId;
        VoucherTracking = voucherTracking;
        TaxValue = taxValue;
        AuditLogMetadata = auditLogMetadata;
        SourceModified = sourceModified;
    }

    private TaxAddedToOutletAuditLogEvent()
    {
    }

    [ProtoMember(1)]
    public Guid TaxId { get; private set; }

    [ProtoMember(2)]
    public Guid TenantId { get; private set; }

    [ProtoMember(3)]
    public Guid OutletId { get; private set; }

    /// <summary>
    /// Nullable, so an event may carry no account; protobuf-net writes no field for a null value,
    /// so it reads back as null.
    /// </summary>
    [ProtoMember(4)]
    public Guid? AccountId { get; private set; }

    [ProtoMember(5)]
    public VoucherTracking VoucherTracking { get; private set; }

    [ProtoMember(6)]
    public TaxValue TaxValue { get; private set; }

    [ProtoMember(7)]
    public AuditLogMetadata AuditLogMetadata { get; private set; }

    /// <summary>
    /// Public setter, unlike the other members, so this value can be changed after the event is
    /// built.
    /// </summary>
    [ProtoMember(8)]
    public DateTime SourceModified { get; set; }

    public Version GetDtoVersion()
    {
        return new Version(1, 1);
    }
}
