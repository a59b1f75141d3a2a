/*
 * Carries the full figures of one voucher basis between services as a protobuf contract. These are
 * identity, number and status, receipt copy counts and sums, order, check and checkout totals with
 * refund counts, grand totals, published date, nested parts and clients, overdue gift card and
 * wallet figures, and cash in/out totals. The public constructor fills most members. The reference
 * number range, client id and open checks sum are not among its parameters, so code that needs
 * them sets them through the public setters afterwards. Protobuf-net builds instances through the
 * private parameterless constructor and the setters.
 */
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0;
// we do not want to deserialize it in json, because protobuf deserialized whole received object
[ProtoContract]
public class VoucherBasisModel
{
    /// <summary>
    /// Unlike PartModel, this constructor has no JSON constructor attribute. Money values and lists
    /// are stored as given, with no null checks or copying, so a caller that later changes a list
    /// it passed in also changes this model.
    /// </summary>
    public VoucherBasisModel(Guid id, string voucherNo, string name, VoucherBasisStatuses status,
        int numberOfOpenChecks, int numberOfOrderReceiptCopies, Money orderReceiptCopiesSum,
        int numberOfCheckReceiptCopies, Money checkReceiptCopiesSum, int numberOfCheckoutReceiptCopies,
        Money checkoutReceiptCopiesSum, VoucherBasisSummationModel sum,
        Money totalOrderRefundAmount, Money totalCheckAmount, Money totalCheckRefundAmount,
        Money totalCheckoutAmount, Money totalCheckoutRefundAmount,
        int numberOfOrders, int numberOfChecks, int numberOfCheckouts, int numberOfOrderRefunds,
        int numberOfCheckRefunds, int numberOfCheckoutRefunds, GrandTotalModel checkTotals,
        GrandTotalModel checkoutTotals, DateTime? publishedDate, List<PartModel> parts, List<ClientModel> clients,
        Money overdueGiftCardsBalance, string overdueGiftCardsAccount, int overdueGiftCardsCount,
        List<CashInOutTotalsModel> cashInOutTotals,
        Money overdueWalletsAmount, string overdueWalletsAccount, int overdueWalletsCount)
    {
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
        // TotalOrderAmount has no parameter: every instance built here starts at a zero amount in
        // SEK, whatever currency the other Money values use. Only a later setter call or
        // deserialization gives it another value.
        TotalOrderAmount = new Money(0, CurrencyCode.SEK.Code);
        TotalOrderRefundAmount = totalOrderRefundAmount;
        TotalCheckAmount = totalCheckAmount;
        TotalCheckRefundAmount = totalCheckRefundAmount;
        TotalCheckoutAmount = totalCheckoutAmount;
        TotalCheckoutRefundAmount = totalCheckoutRefundAmount;
        NumberOfOrders = numberOfOrders;
        NumberOfChecks = numberOfChecks;
        NumberOfCheckouts = numberOfCheckouts;
        NumberOfOrderRefunds = numberOfOrderRefunds;
        NumberOfCheckRefunds = numberOfCheckRefunds;
        NumberOfCheckoutRefunds = numberOfCheckoutRefunds;
        CheckTotals = checkTotals;
        CheckoutTotals = checkoutTotals;
        PublishedDate = publishedDate;
        Parts = parts;
        Clients = clients;
        OverdueGiftCardsBalance = overdueGiftCardsBalance;
        OverdueGiftCardsAccount = overdueGiftCardsAccount;
        OverdueGiftCardsCount = overdueGiftCardsCount;
        CashInOutTotals = cashInOutTotals;
        OverdueWalletsAmount = overdueWalletsAmount;
        OverdueWalletsAccount = overdueWalletsAccount;
        OverdueWalletsCount = overdueWalletsCount;
    }

    /// <summary>
    /// Needed by protobuf-net to create the object before it fills members by tag. Any member
    /// absent from the received message keeps its default: null for references and nullable types,
    /// zero for numbers.
    /// </summary>
    private VoucherBasisModel()
    {
    }

    [ProtoMember(1)]
    public Guid Id { get; set; }

    [ProtoMember(2)]
    public string VoucherNo { get; set; }

    [ProtoMember(3)]
    public string Name { get; set; }

    [ProtoMember(4)]
    public VoucherBasisStatuses Status { get; set; }

    [ProtoMember(5)]
    public int NumberOfOpenChecks { get; set; }

    [ProtoMember(6)]
    public int NumberOfOrderReceiptCopies { get; set; }

    [ProtoMember(7)]
    public Money OrderReceiptCopiesSum { get; set; }

    [ProtoMember(8)]
    public int NumberOfCheckReceiptCopies { get; set; }

    [ProtoMember(9)]
    public Money CheckReceiptCopiesSum { get; set; }

    [ProtoMember(10)]
    public int NumberOfCheckoutReceiptCopies { get; set; }

    [ProtoMember(11)]
    public Money CheckoutReceiptCopiesSum { get; set; }

    [ProtoMember(12)]
    public VoucherBasisSummationModel Sum { get; set; }

    /// <summary>
    /// Marked obsolete but still serialized under tag 13, so the value keeps travelling on the wire
    /// while code that reads it gets an obsolete warning.
    /// </summary>
    [Obsolete("Will not be incldued in future versions")]
    [ProtoMember(13)]
    public Money TotalOrderAmount { get; set; }

    [ProtoMember(14)]
    public Money TotalOrderRefundAmount { get; set; }

    [ProtoMember(15)]
    public Money TotalCheckAmount { get; set; }

    [ProtoMember(16)]
    public Money TotalCheckRefundAmount { get; set; }

    [ProtoMember(17)]
    public Money TotalCheckoutAmount { get; set; }

    [ProtoMember(18)]
    public Money TotalCheckoutRefundAmount { get; set; }

    /// <summary>
    /// Tags 37 and 38 sit here by meaning, not by number, and the wire identity is the tag. Moving
    /// the declaration is harmless, but renumbering is not. The constructor sets neither value, so
    /// both stay null unless assigned.
    /// </summary>
    [ProtoMember(37)]
    public long? LowestReferenceNumber { get; set; }

    [ProtoMember(38)]
    public long? HighestReferenceNumber { get; set; }

    [ProtoMember(19)]
    public int NumberOfOrders { get; set; }

    [ProtoMember(20)]
    public int NumberOfChecks { get; set; }

    [ProtoMember(21)]
    public int NumberOfCheckouts { get; set; }

    [ProtoMember(22)]
    public int NumberOfOrderRefunds { get; set; }

    [ProtoMember(23)]
    public int NumberOfCheckRefunds { get; set; }

    [ProtoMember(24)]
    public int NumberOfCheckoutRefunds { get; set; }

    [ProtoMember(25)]
    public GrandTotalModel CheckTotals { get; set; }

    [ProtoMember(26)]
    public GrandTotalModel CheckoutTotals { get; set; }

    /// <summary>
    /// Nullable, so the basis can carry no date at all rather than DateTime.MinValue.
    /// </summary>
    [ProtoMember(27)]
    public DateTime? PublishedDate { get; set; }

    [ProtoMember(28)]
    public List<PartModel> Parts { get; set; }

    [ProtoMember(29)]
    public List<ClientModel> Clients { get; set; }

    [ProtoMember(30)]
    public Money OverdueGiftCardsBalance { get; set; }

    [ProtoMember(31)]
    public string OverdueGiftCardsAccount { get; set; }

    [ProtoMember(32)]
    public int OverdueGiftCardsCount { get; set; }

    [ProtoMember(33)]
    public List<CashInOutTotalsModel> CashInOutTotals { get; set; }

    [ProtoMember(34)]
    public Money OverdueWalletsAmount { get; set; }

    [ProtoMember(35)]
    public string OverdueWalletsAccount { get; set; }

    [ProtoMember(36)]
    public int OverdueWalletsCount { get; set; }

    /// <summary>
    /// Tags 1 to 40 are all in use in this class, so a new member must take 41 or higher. Like
    /// OpenChecksSum below, ClientId is only set after construction.
    /// </summary>
    [ProtoMember(39)]
    public Guid? ClientId { get; set; }
    
    [ProtoMember(40)]
    public Money OpenChecksSum { get; set; }
}
