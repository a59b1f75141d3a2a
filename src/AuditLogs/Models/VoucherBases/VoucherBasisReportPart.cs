/*
 * Holds one section of a report, marked by its part type, with a summation and the detail lines
 * behind it: payment methods, product groups, fees, taxes, discounts and vouchers. Each list holds
 * another record type from this folder. The report keeps its parts in a list, so a report and its
 * parts serialize together as one tree of records.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Models.VoucherBases;

[ProtoContract]
public class VoucherBasisReportPart : IAuditLogDto
{
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public VoucherBasisReportPart(
        Guid id,
        VoucherBasisReportSummation sum,
        VoucherBasisPartTypes type,
        List<VoucherBasisReportPaymentMethod> paymentMethods,
        List<VoucherBasisReportProductGroup> productGroups,
        List<VoucherBasisReportFee> fees,
        List<VoucherBasisReportTax> taxes,
        List<VoucherBasisReportDiscount> discounts,
        List<VoucherBasisReportVoucher> vouchers,
        Money totalDiscountAmountInclTax,
        Money totalDiscountAmountExclTax,
        int numberOfDiscountUsages)
    {
        // All twelve arguments are stored as given. The discount totals and the usage count are
        // passed in, not derived from the Discounts list here.
        Id = id;
        Sum = sum;
        Type = type;
        PaymentMethods = paymentMethods;
        ProductGroups = productGroups;
        Fees = fees;
        Taxes = taxes;
        Discounts = discounts;
        Vouchers = vouchers;
        TotalDiscountAmountInclTax = totalDiscountAmountInclTax;
        TotalDiscountAmountExclTax = totalDiscountAmountExclTax;
        NumberOfDiscountUsages = numberOfDiscountUsages;
    }

    [ProtoMember(1)]
    public Guid Id { get; private set; }

    [ProtoMember(2)]
    public VoucherBasisReportSummation Sum { get; private set; }

    [ProtoMember(3)]
    public VoucherBasisPartTypes Type { get; private set; }

    /// <summary>
    /// The six lists are held by reference. An empty one writes no protobuf bytes, so it comes back
    /// null after a protobuf round trip.
    /// </summary>
    [ProtoMember(4)]
    public List<VoucherBasisReportPaymentMethod> PaymentMethods { get; private set; }

    [ProtoMember(5)]
    public List<VoucherBasisReportProductGroup> ProductGroups { get; private set; }

    [ProtoMember(6)]
    public List<VoucherBasisReportFee> Fees { get; private set; }

    [ProtoMember(7)]
    public List<VoucherBasisReportTax> Taxes { get; private set; }

    [ProtoMember(8)]
    public List<VoucherBasisReportDiscount> Discounts { get; private set; }

    [ProtoMember(9)]
    public List<VoucherBasisReportVoucher> Vouchers { get; private set; }

    [ProtoMember(10)]
    public Money TotalDiscountAmountInclTax { get; private set; }

    [ProtoMember(11)]
    public Money TotalDiscountAmountExclTax { get; private set; }

    [ProtoMember(12)]
    public int NumberOfDiscountUsages { get; private set; }

    private VoucherBasisReportPart() { }
}
