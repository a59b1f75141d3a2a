/*
 * Refers to one voucher in a voucher-basis report by its id alone. Both JSON serializers bind the
 * constructor, and protobuf-net fills VoucherId through tag 1 after the private constructor runs.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Models.VoucherBases;

[ProtoContract]
public class VoucherBasisReportVoucher : IAuditLogDto
{
    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public VoucherBasisReportVoucher(Guid voucherId)
    {
        VoucherId = voucherId;
    }

    // ProtoBuf requires a constructor
    private VoucherBasisReportVoucher()
    {
    }

    [ProtoMember(1)]
    public Guid VoucherId { get; private set; }
}
