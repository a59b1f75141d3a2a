/*
 * Records that a voucher basis was published at an outlet under a numeric voucher number. Unlike
 * the tax and product events, this audit-log event carries no tenant id.
 */
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.VoucherBases;

[ProtoContract]
public class VoucherBasisPublishedAuditLogEvent : IAuditLogEvent
{
    [JsonConstructor]
    public VoucherBasisPublishedAuditLogEvent(
        Guid voucherBasisId,
        Guid outletId,
        long voucherNumber,
        AuditLogMetadata auditLogMetadata,
        DateTime sourceModified)
    {
        VoucherBasisId = voucherBasisId;
        OutletId = outletId;
        VoucherNumber = voucherNumber;
        AuditLogMetadata = auditLogMetadata;
        SourceModified = sourceModified;
    }

    private VoucherBasisPublishedAuditLogEvent()
    {
    }

    [ProtoMember(1)]
    public Guid VoucherBasisId { get; private set; }

    [ProtoMember(2)]
    public Guid OutletId { get; private set; }

    /// <summary>
    /// Stored as a 64-bit number here, while the X-report event keeps its voucher number as a
    /// string.
    /// </summary>
    [ProtoMember(3)]
    public long VoucherNumber { get; private set; }

    [ProtoMember(4)]
    public AuditLogMetadata AuditLogMetadata { get; private set; }

    /// <summary>
    /// Public setter, the only member changeable after construction.
    /// </summary>
    [ProtoMember(5)]
    public DateTime SourceModified { get; set; }

    public Version GetDtoVersion()
    {
        return new Version(1, 1);
    }
}
