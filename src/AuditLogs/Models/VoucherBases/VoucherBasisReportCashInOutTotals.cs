/*
 * Holds one cash in/out total line, tied to an outlet id and a tenant user id, with three money
 * amounts; the report keeps these in its CashInOutTotals list.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Models.VoucherBases;

[ProtoContract]
public class VoucherBasisReportCashInOutTotals : IAuditLogDto
{
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public VoucherBasisReportCashInOutTotals(
        Guid outletId,
        Guid tenantUserId,
        Money totalOut,
        Money totalIn,
        Money totalReceipt)
    {
        OutletId = outletId;
        TenantUserId = tenantUserId;
        TotalOut = totalOut;
        TotalIn = totalIn;
        TotalReceipt = totalReceipt;
    }

    [ProtoMember(1)]
    public Guid OutletId { get; private set; }

    [ProtoMember(2)]
    public Guid TenantUserId { get; private set; }

    [ProtoMember(3)]
    public Money TotalOut { get; private set; }

    [ProtoMember(4)]
    public Money TotalIn { get; private set; }

    [ProtoMember(5)]
    public Money TotalReceipt { get; private set; }

    /// <summary>
    /// Lets protobuf-net create the instance before filling tags 1 to 5 through the private
    /// setters.
    /// </summary>
    private VoucherBasisReportCashInOutTotals() { }
}
