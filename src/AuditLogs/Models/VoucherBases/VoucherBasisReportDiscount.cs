/*
 * Records one discount within a report part: how often it was used, its amount with and without
 * tax, and its setting as a VoucherBasisReportDiscountValue.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Models.VoucherBases;

[ProtoContract]
public class VoucherBasisReportDiscount : IAuditLogDto
{
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public VoucherBasisReportDiscount(Guid? discountId, string name, VoucherBasisReportDiscountValue discountValue, int timesUsed, Money amountInclTax, Money amountExclTax)
    {
        DiscountId = discountId;
        Name = name;
        DiscountValue = discountValue;
        TimesUsed = timesUsed;
        AmountInclTax = amountInclTax;
        AmountExclTax = amountExclTax;
    }

    /// <summary>
    /// DiscountId is nullable, so a line can carry a name and amounts with no id; a null is kept as
    /// null.
    /// </summary>
    [ProtoMember(1)]
    public Guid? DiscountId { get; private set; }

    [ProtoMember(2)]
    public string Name { get; private set; }

    [ProtoMember(3)]
    public VoucherBasisReportDiscountValue DiscountValue { get; private set; }

    [ProtoMember(4)]
    public int TimesUsed { get; private set; }

    [ProtoMember(5)]
    public Money AmountInclTax { get; private set; }

    [ProtoMember(6)]
    public Money AmountExclTax { get; private set; }

    private VoucherBasisReportDiscount() { }
}
