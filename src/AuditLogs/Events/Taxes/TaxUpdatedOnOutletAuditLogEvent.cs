/*
 * Records a change to how a tax is set up on one outlet, storing the old and new account and
 * voucher tracking side by side with a single tax value. The event can be read back from JSON or
 * protobuf.
 */
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Taxes;

[ProtoContract]
public class TaxUpdatedOnOutletAuditLogEvent : ITaxAuditLogEvent
{
    [JsonConstructor]
    public TaxUpdatedOnOutletAuditLogEvent(
        Guid taxId,
        Guid tenantId,
        Guid outletId,
        Guid? newAccountId,
        Guid? oldAccountId,
        VoucherTracking newVoucherTracking,
        VoucherTracking oldVoucherTracking,
        TaxValue taxValue,
        AuditLogMetadata auditLogMetadata,
        DateTime sourceModified)
    {
        TaxId = taxId;
        TenantId = tenantId;
        OutletId = outletId;
        // New and old values share a type, so the compiler does not check argument order at call
        // sites; a swap records the change backwards.
        NewAccountId = newAccountId;
        OldAccountId = oldAccountId;
        NewVoucherTracking = newVoucherTracking;
        OldVoucherTracking = oldVoucherTracking;
        TaxValue = taxValue;
        AuditLogMetadata = auditLogMetadata;
        SourceModified = sourceModified;
    }

    private TaxUpdatedOnOutletAuditLogEvent()
    {
    }

    [ProtoMember(1)]
    public Guid TaxId { get; private set; }

    [ProtoMember(2)]
    public Guid TenantId { get; private set; }

    [ProtoMember(3)]
    public Guid OutletId { get; private set; }

    /// <summary>
    /// Tags 4 and 5 hold the new and old account, and tags 6 and 7 the new and old voucher
    /// tracking. Either account may be null, and a null account is then absent from the protobuf
    /// payload.
    /// </summary>
    [ProtoMember(4)]
    public Guid? NewAccountId { get; private set; }

    [ProtoMember(5)]
    public Guid? OldAccountId { get; private set; }

    [ProtoMember(6)]
    public VoucherTracking NewVoucherTracking { get; private set; }

    [ProtoMember(7)]
    public VoucherTracking OldVoucherTracking { get; private set; }

    [ProtoMember(8)]
    public TaxValue TaxValue { get; private set; }

    [ProtoMember(9)]
    public AuditLogMetadata AuditLogMetadata { get; private set; }

    [ProtoMember(10)]
    public DateTime SourceModified { get; set; }

    public Version GetDtoVersion()
    {
        return new Version(1, 1);
    }
}
