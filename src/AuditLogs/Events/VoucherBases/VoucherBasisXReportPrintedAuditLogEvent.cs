/*
 * Records the printing of an X report for a voucher basis at an outlet, as an audit-log event that
 * can be serialized to JSON or protobuf. It keeps who the report concerns, who printed it, when,
 * and a VoucherBasisReport snapshot. The constructor lists the printed-by values early, but their
 * protobuf tags 10 to 12 come last, after SourceModified; tags, not order, fix the wire format.
 */
using Weltetor.Wildcat.Shared.AuditLogs.Models.VoucherBases;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.VoucherBases;

[ProtoContract]
public class VoucherBasisXReportPrintedAuditLogEvent : IAuditLogEvent
{
    [JsonConstructor]
    public VoucherBasisXReportPrintedAuditLogEvent(
        Guid voucherBasisId,
        Guid outletId,
        Guid? reportClientId,
        Guid? reportTenantUserId,
        Guid printedByClientId,
        Guid? printedByTenantUserId,
        string printedByLicenseControlUnitLegalName,
        string voucherNumber,
        DateTime printedAtUtc,
        VoucherBasisReport voucherBasis,
        AuditLogMetadata auditLogMetadata,
        DateTime sourceModified)
    {
        VoucherBasisId = voucherBasisId;
        OutletId = outletId;
        // The report client and tenant user may both be null. The printing client is a
        // non-nullable Guid, so it always holds a value, possibly Guid.Empty.
        ReportClientId = reportClientId;
        ReportTenantUserId = reportTenantUserId;
        PrintedByClientId = printedByClientId;
        PrintedByTenantUserId = printedByTenantUserId;
        PrintedByLicenseControlUnitLegalName = printedByLicenseControlUnitLegalName;
        VoucherNumber = voucherNumber;
        PrintedAtUtc = printedAtUtc;
        VoucherBasis = voucherBasis;
        AuditLogMetadata = auditLogMetadata;
        SourceModified = sourceModified;
    }

    private VoucherBasisXReportPrintedAuditLogEvent()
    {
    }

    [ProtoMember(1)]
    public Guid VoucherBasisId { get; private set; }

    [ProtoMember(2)]
    public Guid OutletId { get; private set; }

    [ProtoMember(3)]
    public Guid? ReportClientId { get; private set; }

    [ProtoMember(4)]
    public Guid? ReportTenantUserId { get; private set; }

    [ProtoMember(5)]
    public string VoucherNumber { get; private set; }

    /// <summary>
    /// PrintedAtUtc is kept separate from SourceModified, and the type converts neither value, so
    /// the Utc in the name is only as true as the DateTime the caller passes.
    /// </summary>
    [ProtoMember(6)]
    public DateTime PrintedAtUtc { get; private set; }

    [ProtoMember(7)]
    public VoucherBasisReport VoucherBasis { get; private set; }

    [ProtoMember(8)]
    public AuditLogMetadata AuditLogMetadata { get; private set; }

    [ProtoMember(9)]
    public DateTime SourceModified { get; private set; }

    [ProtoMember(10)]
    public Guid PrintedByClientId { get; private set; }

    [ProtoMember(11)]
    public Guid? PrintedByTenantUserId { get; private set; }

    [ProtoMember(12)]
    public string PrintedByLicenseControlUnitLegalName { get; private set; }

    public Version GetDtoVersion()
    {
        return new Version(1, 0);
    }
}
