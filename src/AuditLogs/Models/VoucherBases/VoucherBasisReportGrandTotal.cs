/*
 * Holds gross, refund and net money amounts; the report holds one for checks and one for
 * checkouts.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Models.VoucherBases;

[ProtoContract]
public class VoucherBasisReportGrandTotal : IAuditLogDto
{
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public VoucherBasisReportGrandTotal(Money grossAmount, Money refundAmount, Money netAmount)
    {
        // The three amounts are stored as passed. NetAmount is not computed from the other two
        // here, so any relation between them comes from the caller.
        GrossAmount = grossAmount;
        RefundAmount = refundAmount;
        NetAmount = netAmount;
    }

    [ProtoMember(1)]
    public Money GrossAmount { get; private set; }

    [ProtoMember(2)]
    public Money RefundAmount { get; private set; }

    [ProtoMember(3)]
    public Money NetAmount { get; private set; }

    private VoucherBasisReportGrandTotal() { }
}
