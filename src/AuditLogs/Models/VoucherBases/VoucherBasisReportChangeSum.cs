/*
 * Pairs a starting and a current money amount; VoucherBasisReportClient carries a read-only
 * collection of these.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Models.VoucherBases;

[ProtoContract]
public class VoucherBasisReportChangeSum : IAuditLogDto
{
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public VoucherBasisReportChangeSum(Money startingAmount, Money currentAmount)
    {
        StartingAmount = startingAmount;
        CurrentAmount = currentAmount;
    }

    /// <summary>
    /// Tag 1 is StartingAmount and tag 2 is CurrentAmount; swapping them would read stored values
    /// into the other property.
    /// </summary>
    [ProtoMember(1)]
    public Money StartingAmount { get; private set; }

    [ProtoMember(2)]
    public Money CurrentAmount { get; private set; }

    private VoucherBasisReportChangeSum() { }
}
