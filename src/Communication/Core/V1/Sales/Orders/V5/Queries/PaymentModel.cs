/*
 * Read model for one payment on an order, sent over protobuf-net. It carries amounts for the
 * payment, cash back, rounding and tip, the method, references and identifiers, client and user
 * ids, and the integration type and status. It also carries receipts, invoice handling data,
 * refunds and foreign-currency amounts. State is set by the public constructor or by the
 * serializer through the private one, since every setter is private or absent.
 */
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Models.Sales;
using Weltetor.Wildcat.Shared.Models.Sales.Orders;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries;

[ProtoContract]
public class PaymentModel
{
    /// <summary>
    /// Takes every field by position. Several neighbouring parameters share a type (the Money
    /// amounts, the nullable strings, the Guid ids), so swapping two of them still compiles and
    /// silently moves values between fields.
    /// </summary>
    public PaymentModel(Guid id,
        DateTime created,
        Money amount, 
        Money cashBackAmount,
        Money roundingAmount,
        Money tipAmount, 
        PaymentMethodModel method, 
        Guid ourReference, 
        string? externalReference,
        string? externalIdentifier,
        Guid? clientId,
        Guid? tenantUserId,
        DateTime? externalTimeStamp,
        PaymentIntegrationTypes integrationType, 
        OrderPaymentStatuses status,
        string? centralControlUnitSerial,
        List<Receipt> receipts,
        string? invoiceReferenceNote,
        string? companyMemberName,
        InvoiceHandlingStatuses? invoiceHandlingStatus,
        List<PaymentRefundModel> refunds, 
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
        Method = method;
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
        InvoiceReferenceNote = invoiceReferenceNote;
        CompanyMemberName = companyMemberName;
        InvoiceHandlingStatus = invoiceHandlingStatus;
        Refunds = refunds;
        InvoiceHandlingStatus = invoiceHandlingStatus;
        ForeignCurrencyAmountToPay = foreignCurrencyAmountToPay;
        ForeignCurrencyCashBackAmount = foreignCurrencyCashBackAmount;
        ForeignCurrencyRoundingAmount = foreignCurrencyRoundingAmount;
    }

    /// <summary>
    /// Used by the serializer. Refunds starts empty, so a payment without refunds deserializes with
    /// an empty list. Receipts gets no initial value here and stays null when no receipts are sent.
    /// </summary>
    private PaymentModel()
    {
        Refunds = new List<PaymentRefundModel>();
    }

    /// <summary>
    /// Tag numbers 1 to 24 are each field's identity on the wire; renumbering or reusing one makes
    /// peers built against this layout misread the message.
    /// </summary>
    [ProtoMember(1)] public Guid Id { get; private set; }
    [ProtoMember(2)] public DateTime Created { get; private set; }
    [ProtoMember(3)] public Money Amount { get; private set; }
    [ProtoMember(4)] public Money CashBackAmount { get; private set; }
    [ProtoMember(5)] public Money RoundingAmount { get; private set; }
    [ProtoMember(6)] public Money TipAmount { get; private set; }
    [ProtoMember(7)] public PaymentMethodModel Method { get; private set; }

    [ProtoMember(8)] public Guid OurReference { get; private set; }
    [ProtoMember(9)] public string? ExternalReference { get; private set; }
    [ProtoMember(10)] public string? ExternalIdentifier { get; private set; }
    [ProtoMember(11)] public Guid? ClientId { get; private set; }
    [ProtoMember(12)] public Guid? TenantUserId { get; private set; }
    [ProtoMember(13)] public DateTime? ExternalTimeStamp { get; private set; }
    [ProtoMember(14)] public PaymentIntegrationTypes IntegrationType { get; private set; }
    [ProtoMember(15)] public OrderPaymentStatuses Status { get; private set; }
    [ProtoMember(16)] public string? CentralControlUnitSerial { get; private set; }
    [ProtoMember(17)] public List<Receipt> Receipts { get; private set; }
    [ProtoMember(18)] public string? InvoiceReferenceNote { get; private set; }
    [ProtoMember(19)] public string? CompanyMemberName { get; private set; }
    [ProtoMember(20)] public InvoiceHandlingStatuses? InvoiceHandlingStatus { get; }
    [ProtoMember(21)] public List<PaymentRefundModel> Refunds { get; private set; }
    /// <summary>
    /// Tags 22 to 24 hold foreign-currency counterparts of the amount, cash back and rounding at
    /// tags 3 to 5; the tip at tag 6 has no foreign-currency field.
    /// </summary>
    [ProtoMember(22)] public Money ForeignCurrencyAmountToPay { get; private set; }
    [ProtoMember(23)] public Money ForeignCurrencyCashBackAmount { get; private set; }
    [ProtoMember(24)] public Money ForeignCurrencyRoundingAmount { get; private set; }
}
