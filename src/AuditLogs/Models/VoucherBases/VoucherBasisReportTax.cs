/*
 * Holds one tax line of a voucher-basis report: tax id and type, rate, sale amounts with and
 * without tax, the tax amount and an account number. Newtonsoft.Json and System.Text.Json both
 * bind the public constructor by parameter name, while protobuf-net uses the private constructor
 * and the seven tags.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Models.VoucherBases;

[ProtoContract]
public class VoucherBasisReportTax : IAuditLogDto
{
    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public VoucherBasisReportTax(Guid taxId, TaxTypes type, decimal rate, Money taxSaleAmountInclTax, Money taxSaleAmountExclTax, Money taxAmount, string accountNumber)
    {
        TaxId = taxId;
        Type = type;
        Rate = rate;
        TaxSaleAmountInclTax = taxSaleAmountInclTax;
        TaxSaleAmountExclTax = taxSaleAmountExclTax;
        TaxAmount = taxAmount;
        AccountNumber = accountNumber;
    }

    // ProtoBuf requires a constructor
    private VoucherBasisReportTax()
    {
    }

    [ProtoMember(1)]
    public Guid TaxId { get; private set; }

    [ProtoMember(2)]
    public TaxTypes Type { get; private set; }

    /// <summary>
    /// Rate is a plain decimal, unlike the three amounts, which are Money. Nothing in this class
    /// ties the rate arithmetically to those amounts.
    /// </summary>
    [ProtoMember(3)]
    public decimal Rate { get; private set; }

    [ProtoMember(4)]
    public Money TaxSaleAmountInclTax { get; private set; }

    [ProtoMember(5)]
    public Money TaxSaleAmountExclTax { get; private set; }

    [ProtoMember(6)]
    public Money TaxAmount { get; private set; }

    [ProtoMember(7)]
    public string AccountNumber { get; private set; }
}
