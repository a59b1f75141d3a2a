/*
 * Holds one product group line of a report part with its id, name, amounts with and without tax,
 * account number and count; it has the same shape as VoucherBasisReportFee.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Models.VoucherBases;

[ProtoContract]
public class VoucherBasisReportProductGroup : IAuditLogDto
{
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public VoucherBasisReportProductGroup(Guid productGroupId, string productGroupName, Money amountInclTax, Money amountExclTax, string accountNumber, decimal count)
    {
        ProductGroupId = productGroupId;
        ProductGroupName = productGroupName;
        AmountInclTax = amountInclTax;
        AmountExclTax = amountExclTax;
        AccountNumber = accountNumber;
        Count = count;
    }

    [ProtoMember(1)]
    public Guid ProductGroupId { get; private set; }

    [ProtoMember(2)]
    public string ProductGroupName { get; private set; }

    /// <summary>
    /// Both tax amounts are supplied by the caller; the tax between them is not computed here.
    /// </summary>
    [ProtoMember(3)]
    public Money AmountInclTax { get; private set; }

    [ProtoMember(4)]
    public Money AmountExclTax { get; private set; }

    [ProtoMember(5)]
    public string AccountNumber { get; private set; }

    [ProtoMember(6)]
    public decimal Count { get; private set; }

    private VoucherBasisReportProductGroup() { }
}
