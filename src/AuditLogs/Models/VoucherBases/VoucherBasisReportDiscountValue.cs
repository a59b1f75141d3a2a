/*
 * Holds a discount setting as an optional type and an optional decimal value, nested inside
 * VoucherBasisReportDiscount.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Models.VoucherBases;

[ProtoContract]
public class VoucherBasisReportDiscountValue : IAuditLogDto
{
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public VoucherBasisReportDiscountValue(DiscountTypes? type, decimal? value)
    {
        Type = type;
        Value = value;
    }

    [ProtoMember(1)]
    public DiscountTypes? Type { get; private set; }

    /// <summary>
    /// Either part may be null on its own; nothing here ties Value to Type or checks its range.
    /// </summary>
    [ProtoMember(2)]
    public decimal? Value { get; private set; }

    private VoucherBasisReportDiscountValue() { }
}
