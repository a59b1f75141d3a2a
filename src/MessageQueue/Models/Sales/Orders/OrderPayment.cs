/*
 * Carries one payment made against an order: the amounts paid, given back as cash, rounded and
 * tipped, plus the method, integration, references, status and receipts. It also holds the tip
 * change history, refunds, invoice handling and foreign-currency amounts. The constructor assigns
 * each argument except the Mews info, which it accepts and discards. Two read-only flags derive
 * from Status and are not serialized. The public parameterless constructor lets serializers build
 * the object through its setters.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Orders;

#region

using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Models.Sales;
using Weltetor.Wildcat.Shared.Models.Sales.Orders;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

#endregion

[ProtoContract]
public class OrderPayment : IMessageQueueDto
{
    /// <summary>
    /// This constructor has no JSON constructor attribute, and there is also a public parameterless
    /// one. Newtonsoft.Json uses the parameterless constructor, so this one serves code that builds
    /// payments directly.
    /// </summary>
    public OrderPayment(
        Guid id,
        DateTime created,
        decimal amount,
        decimal cashBackAmount,
        decimal roundingAmount,
        decimal tipAmount,
        PaymentMethod paymentMethod,
        Guid ourReference,
        string externalReference,
        string externalIdentifier,
        Guid? clientId,
        Guid? tenantUserId,
        DateTime? externalTimeStamp,
        PaymentIntegrationTypes integrationType,
        OrderPaymentStatuses status,
        string centralControlUnitSerial,
        List<Receipt> receipts,
        OrderPaymentMewsInfo mewsInfo,
        List<OrderPaymentTipChangeLog> tipChangeLog,
        List<OrderPaymentRefund> refunds,
        InvoiceHandlingStatuses? invoiceHandlingStatus,
        string invoiceReferenceNote,
        Money foreignCurrencyAmountToPay,
        Money foreignCurrencyCashBackAmount,
        Money foreignCurrencyRoundingAmount)
    {
        Id = id;
        Created = created;
        Amount = amount;
        CashBackAmount = cashBackAmount;
        RoundingAmount = roundingAmount;
        TipAmount = tipAmount;
        PaymentMethod = paymentMethod;
        OurReference = ourReference;
        ExternalReference = externalReference;
        ExternalIdentifier = externalIdentifier;
        ClientId = clientId;
        TenantUserId = tenantUserId;
        ExternalTimeStamp = externalTimeStamp;
        IntegrationType = integrationType;
        Status = status;
        CentralControlUnitSerial = centralControlUnitSerial;
        Receipts = receipts;
        TipChangeLog = tipChangeLog;
        Refunds = refunds;
        InvoiceHandlingStatus = invoiceHandlingStatus;
        InvoiceReferenceNote = invoiceReferenceNote;
        ForeignCurrencyAmountToPay = foreignCurrencyAmountToPay;
        ForeignCurrencyCashBackAmount = foreignCurrencyCashBackAmount;
        ForeignCurrencyRoundingAmount = foreignCurrencyRoundingAmount;
        // Mews info is no longer in use; the parameter is kept so older jobs keep working
        _ = mewsInfo;
    }

    public OrderPayment()
    { }

    [ProtoMember(1)]
    public Guid Id { get; set; }

    [ProtoMember(2)]
    public DateTime Created { get; set; }

    [ProtoMember(3)]
    public decimal Amount { get; set; }

    [ProtoMember(4)]
    public decimal CashBackAmount { get; set; }

    [ProtoMember(5)]
    public decimal RoundingAmount { get; set; }

    [ProtoMember(6)]
    public decimal TipAmount { get; set; }

    [ProtoMember(7)]
    public PaymentMethod PaymentMethod { get; set; }

    [ProtoMember(8)]
    public Guid OurReference { get; set; }

    [ProtoMember(9)]
    public string ExternalReference { get; set; }

    [ProtoMember(10)]
    public string ExternalIdentifier { get; set; }

    [ProtoMember(11)]
    public Guid? ClientId { get; set; }

    [ProtoMember(12)]
    public Guid? TenantUserId { get; set; }

    [ProtoMember(13)]
    public DateTime? ExternalTimeStamp { get; set; }

    [ProtoMember(14)]
    public PaymentIntegrationTypes IntegrationType { get; set; }

    [ProtoMember(15)]
    public OrderPaymentStatuses Status { get; set; }

    [ProtoMember(16)]
    public string CentralControlUnitSerial { get; set; }

    [ProtoMember(17)]
    public List<Receipt> Receipts { get; set; }

    [ProtoMember(18)]
    public List<OrderPaymentTipChangeLog> TipChangeLog { get; set; }

    /// <summary>
    /// These flags are computed from Status. They are excluded from Newtonsoft JSON and, having no
    /// ProtoMember tag, from protobuf, so each receiver recomputes them. Only the exact Refunded
    /// status makes IsRefund true. A PartlyRefunded payment gives false here and true for
    /// IsPartlyRefunded, so catching any refund means checking both.
    /// </summary>
    [JsonIgnore]
    public bool IsRefund => Status == OrderPaymentStatuses.Refunded;

    [JsonIgnore]
    public bool IsPartlyRefunded => Status == OrderPaymentStatuses.PartlyRefunded;

    [ProtoMember(19)]
    public List<OrderPaymentRefund> Refunds { get; set; }

    /// <summary>
    /// Tags 23 and 24 sit above tags 20 to 22 in the source. Protobuf-net goes by tag number, not
    /// declaration order, so moving these properties changes nothing on the wire, but changing a
    /// number would.
    /// </summary>
    [ProtoMember(23)]
    public InvoiceHandlingStatuses? InvoiceHandlingStatus { get; set; }

    [ProtoMember(24)]
    public string InvoiceReferenceNote { get; set; }

    /// <summary>
    /// These Money value objects travel as nested protobuf members alongside the decimal amounts
    /// above.
    /// </summary>
    [ProtoMember(20)]
    public Money ForeignCurrencyAmountToPay { get; set; }

    [ProtoMember(21)]
    public Money ForeignCurrencyCashBackAmount { get; set; }

    [ProtoMember(22)]
    public Money ForeignCurrencyRoundingAmount { get; set; }

    /// <summary>
    /// The version is fixed at 3.0.
    /// </summary>
    public Version GetDtoVersion() => new(3, 0);
}
