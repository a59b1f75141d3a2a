/*
 * Holds the summed money amounts for a report or one of its parts: payment methods, product groups
 * and order fees, each with and without tax, and the tax amount.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Models.VoucherBases;

[ProtoContract]
public class VoucherBasisReportSummation : IAuditLogDto
{
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public VoucherBasisReportSummation(Money paymentMethodAmount, Money productGroupAmountInclTax,
        Money productGroupAmountExclTax, Money orderFeeAmountInclTax, Money orderFeeAmountExclTax, Money taxAmount)
    {
        // Each amount is stored as passed and none is computed from the others. For example,
        // TaxAmount is not checked against the difference between the amounts with and without
        // tax.
        PaymentMethodAmount = paymentMethodAmount;
        ProductGroupAmountInclTax = productGroupAmountInclTax;
        ProductGroupAmountExclTax = productGroupAmountExclTax;
        OrderFeeAmountInclTax = orderFeeAmountInclTax;
        OrderFeeAmountExclTax = orderFeeAmountExclTax;
        TaxAmount = taxAmount;
    }

    [ProtoMember(1)]
    public Money PaymentMethodAmount { get; private set; }

    [ProtoMember(2)]
    public Money ProductGroupAmountInclTax { get; private set; }

    [ProtoMember(3)]
    public Money ProductGroupAmountExclTax { get; private set; }

    [ProtoMember(4)]
    public Money OrderFeeAmountInclTax { get; private set; }

    [ProtoMember(5)]
    public Money OrderFeeAmountExclTax { get; private set; }

    [ProtoMember(6)]
    public Money TaxAmount { get; private set; }

    /// <summary>
    /// For protobuf-net, which creates the object here and fills tags 1 to 6 through the private
    /// setters.
    /// </summary>
    private VoucherBasisReportSummation() { }
}
