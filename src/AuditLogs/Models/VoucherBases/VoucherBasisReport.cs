/*
 * Holds a finished voucher basis report as an audit-log record that can be written both as JSON
 * and as protobuf, with every property read-only from outside. Callers build it through the public
 * constructor, which copies each argument into the matching property without checks or
 * computation. The private parameterless constructor lets protobuf-net create an empty instance
 * and fill the private setters by tag number. The nested records (summations, grand totals, parts,
 * clients, cash in/out totals) are the other types in this folder and follow the same pattern, so
 * one report serializes as a tree.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Models.VoucherBases;

/// <summary>
/// ProtoContract makes protobuf-net serialize only the members marked ProtoMember, keyed by their
/// tag numbers rather than by name, so renaming a property keeps stored data readable while
/// changing a tag does not.
/// </summary>
[ProtoContract]
public class VoucherBasisReport : IAuditLogDto
{
    /// <summary>
    /// The setters are private, so both JSON libraries are pointed at this constructor and bind
    /// JSON values to its parameters by name; renaming a parameter without its property breaks that
    /// binding.
    /// </summary>
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public VoucherBasisReport(
        Guid id,
        string voucherNo,
        string? name,
        VoucherBasisStatuses status,
        int numberOfOpenChecks,
        int numberOfOrderReceiptCopies,
        Money orderReceiptCopiesSum,
        int numberOfCheckReceiptCopies,
        Money checkReceiptCopiesSum,
        int numberOfCheckoutReceiptCopies,
        Money checkoutReceiptCopiesSum,
        VoucherBasisReportSummation sum,
        Money totalOrderAmount,
        Money totalOrderRefundAmount,
        Money totalCheckAmount,
        Money totalCheckRefundAmount,
        Money totalCheckoutAmount,
        Money totalCheckoutRefundAmount,
        long? lowestReferenceNumber,
        long? highestReferenceNumber,
        int numberOfOrders,
        int numberOfChecks,
        int numberOfCheckouts,
        int numberOfOrderRefunds,
        int numberOfCheckRefunds,
        int numberOfCheckoutRefunds,
        VoucherBasisReportGrandTotal checkTotals,
        VoucherBasisReportGrandTotal checkoutTotals,
        DateTime? publishedDate,
        List<VoucherBasisReportPart> parts,
        List<VoucherBasisReportClient> clients,
        Money overdueGiftCardsBalance,
        string overdueGiftCardsAccount,
        int overdueGiftCardsCount,
        List<VoucherBasisReportCashInOutTotals> cashInOutTotals,
        Money overdueWalletsAmount,
        string overdueWalletsAccount,
        int overdueWalletsCount,
        Guid? clientId,
        Money openChecksSum)
    {
        // Every argument is stored as given: nothing is validated, summed or defaulted here, so a
        // null list or account string passes straight into the property.
        Id = id;
        VoucherNo = voucherNo;
        Name = name;
        Status = status;
        NumberOfOpenChecks = numberOfOpenChecks;
        NumberOfOrderReceiptCopies = numberOfOrderReceiptCopies;
        OrderReceiptCopiesSum = orderReceiptCopiesSum;
        NumberOfCheckReceiptCopies = numberOfCheckReceiptCopies;
        CheckReceiptCopiesSum = checkReceiptCopiesSum;
        NumberOfCheckoutReceiptCopies = numberOfCheckoutReceiptCopies;
        CheckoutReceiptCopiesSum = checkoutReceiptCopiesSum;
        Sum = sum;
        TotalOrderAmount = totalOrderAmount;
        TotalOrderRefundAmount = totalOrderRefundAmount;
        TotalCheckAmount = totalCheckAmount;
        TotalCheckRefundAmount = totalCheckRefundAmount;
        TotalCheckoutAmount = totalCheckoutAmount;
        TotalCheckoutRefundAmount = totalCheckoutRefundAmount;
        LowestReferenceNumber = lowestReferenceNumber;
        HighestReferenceNumber = highestReferenceNumber;
        NumberOfOrders = numberOfOrders;
        NumberOfChecks = numberOfChecks;
        NumberOfCheckouts = numberOfCheckouts;
        NumberOfOrderRefunds = numberOfOrderRefunds;
        NumberOfCheckRefunds = numberOfCheckRefunds;
        NumberOfCheckoutRefunds = numberOfCheckoutRefunds;
        CheckTotals = checkTotals;
        CheckoutTotals = checkoutTotals;
        PublishedDate = publishedDate;
        // The three lists are kept by reference, so a caller that later changes its list also
        // changes this report.
        Parts = parts;
        Clients = clients;
        OverdueGiftCardsBalance = overdueGiftCardsBalance;
        OverdueGiftCardsAccount = overdueGiftCardsAccount;
        OverdueGiftCardsCount = overdueGiftCardsCount;
        CashInOutTotals = cashInOutTotals;
        OverdueWalletsAmount = overdueWalletsAmount;
        OverdueWalletsAccount = overdueWalletsAccount;
        OverdueWalletsCount = overdueWalletsCount;
        ClientId = clientId;
        OpenChecksSum = openChecksSum;
    }

    /// <summary>
    /// Tags 1 to 40 are each used once in this class. A new property needs a fresh number such as
    /// 41, and an existing number must keep its meaning, or older serialized reports read into the
    /// wrong property.
    /// </summary>
    [ProtoMember(1)]
    public Guid Id { get; private set; }

    [ProtoMember(2)]
    public string VoucherNo { get; private set; }

    [ProtoMember(3)]
    public string? Name { get; private set; }

    [ProtoMember(4)]
    public VoucherBasisStatuses Status { get; private set; }

    [ProtoMember(5)]
    public int NumberOfOpenChecks { get; private set; }

    [ProtoMember(6)]
    public int NumberOfOrderReceiptCopies { get; private set; }

    [ProtoMember(7)]
    public Money OrderReceiptCopiesSum { get; private set; }

    [ProtoMember(8)]
    public int NumberOfCheckReceiptCopies { get; private set; }

    [ProtoMember(9)]
    public Money CheckReceiptCopiesSum { get; private set; }

    [ProtoMember(10)]
    public int NumberOfCheckoutReceiptCopies { get; private set; }

    [ProtoMember(11)]
    public Money CheckoutReceiptCopiesSum { get; private set; }

    [ProtoMember(12)]
    public VoucherBasisReportSummation Sum { get; private set; }

    [ProtoMember(13)]
    public Money TotalOrderAmount { get; private set; }

    [ProtoMember(14)]
    public Money TotalOrderRefundAmount { get; private set; }

    [ProtoMember(15)]
    public Money TotalCheckAmount { get; private set; }

    [ProtoMember(16)]
    public Money TotalCheckRefundAmount { get; private set; }

    [ProtoMember(17)]
    public Money TotalCheckoutAmount { get; private set; }

    [ProtoMember(18)]
    public Money TotalCheckoutRefundAmount { get; private set; }

    /// <summary>
    /// Both reference bounds are nullable and stay null when not supplied; protobuf writes nothing
    /// for a null value, so they read back as null.
    /// </summary>
    [ProtoMember(19)]
    public long? LowestReferenceNumber { get; private set; }

    [ProtoMember(20)]
    public long? HighestReferenceNumber { get; private set; }

    [ProtoMember(21)]
    public int NumberOfOrders { get; private set; }

    [ProtoMember(22)]
    public int NumberOfChecks { get; private set; }

    [ProtoMember(23)]
    public int NumberOfCheckouts { get; private set; }

    [ProtoMember(24)]
    public int NumberOfOrderRefunds { get; private set; }

    [ProtoMember(25)]
    public int NumberOfCheckRefunds { get; private set; }

    [ProtoMember(26)]
    public int NumberOfCheckoutRefunds { get; private set; }

    [ProtoMember(27)]
    public VoucherBasisReportGrandTotal CheckTotals { get; private set; }

    [ProtoMember(28)]
    public VoucherBasisReportGrandTotal CheckoutTotals { get; private set; }

    [ProtoMember(29)]
    public DateTime? PublishedDate { get; private set; }

    /// <summary>
    /// Protobuf has no encoding for an empty list, so an empty Parts, Clients or CashInOutTotals
    /// writes no bytes. After reading through the private constructor, that property is left null
    /// rather than empty.
    /// </summary>
    [ProtoMember(30)]
    public List<VoucherBasisReportPart> Parts { get; private set; }

    [ProtoMember(31)]
    public List<VoucherBasisReportClient> Clients { get; private set; }

    [ProtoMember(32)]
    public Money OverdueGiftCardsBalance { get; private set; }

    [ProtoMember(33)]
    public string OverdueGiftCardsAccount { get; private set; }

    [ProtoMember(34)]
    public int OverdueGiftCardsCount { get; private set; }

    [ProtoMember(35)]
    public List<VoucherBasisReportCashInOutTotals> CashInOutTotals { get; private set; }

    [ProtoMember(36)]
    public Money OverdueWalletsAmount { get; private set; }

    [ProtoMember(37)]
    public string OverdueWalletsAccount { get; private set; }

    [ProtoMember(38)]
    public int OverdueWalletsCount { get; private set; }

    [ProtoMember(39)]
    public Guid? ClientId { get; private set; }

    [ProtoMember(40)]
    public Money OpenChecksSum { get; private set; }

    /// <summary>
    /// For protobuf-net, which creates the instance here and then assigns each tagged property
    /// through its private setter; the JSON libraries use the public constructor instead.
    /// </summary>
    private VoucherBasisReport() { }
}
