/*
 * Records a tax being detached from one outlet, with the account, voucher tracking and tax value
 * involved. It mirrors TaxAddedToOutletAuditLogEvent member for member and tag for tag.
 */
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Taxes;

[ProtoContract]
public class TaxRemovedFromOutletAuditLogEvent : ITaxAuditLogEvent
{
    [JsonConstructor]
    public TaxRemovedFromOutletAuditLogEvent(
        Guid taxId,
        Guid tenantId,
        Guid outletId,
        Guid? accountId,
        VoucherTracking voucherTracking,
        TaxValue taxValue,
        AuditLogMetadata auditLogMetadata,
        DateTime sourceModified)
    {
        // The constructor assigns each argument unchecked, so empty Guids or null references are
        // recorded as given.
        TaxId = taxId;
        TenantId = tenantId;
        OutletId = outletId;
        AccountId = accountId;
        VoucherTracking = voucherTracking;
        TaxValue = taxValue;
        AuditLogMetadata = auditLogMetadata;
        SourceModified = sourceModified;
    }

    /// <summary>
    /// Gives protobuf-net a parameterless way to create the object before it fills members by tag
    /// through the private setters.
    /// </summary>
    private TaxRemovedFromOutletAuditLogEvent()
    {
    }

    [ProtoMember(1)]
    public Guid TaxId { get; private set; }

    [ProtoMember(2)]
    public Guid TenantId { get; private set; }

    [ProtoMember(3)]
    public Guid OutletId { get; private set; }

    [ProtoMember(4)]
    public Guid? AccountId { get; private set; }

    [ProtoMember(5)]
    public VoucherTracking VoucherTracking { get; private set; }

    [ProtoMember(6)]
    public TaxValue TaxValue { get; private set; }

    [ProtoMember(7)]
    public AuditLogMetadata AuditLogMetadata { get; private set; }

    /// <summary>
    /// Settable from outside, unlike the other members.
    /// </summary>
    [ProtoMember(8)]
    public DateTime SourceModified { get; set; }

    public Version GetDtoVersion()
    {
        return new Version(1, 1);
    }
}
