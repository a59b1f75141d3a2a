/*
 * Records one payment against a check. It covers the amount, payment type and method, status,
 * terminal and external references, timing, error type, and cash back, rounding and tip amounts.
 * Foreign-currency counterparts are kept for the amount to pay, the cash back and the rounding.
 * The class has no serialization attributes and no logic, and every property is publicly settable,
 * so the constructor only fills all of them in one call.
 */
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Checks;

public class CheckPayment
{
    /// <summary>
    /// Arguments are positional and several share a type, which lets a swapped pair compile without
    /// error. Examples are the three decimals cashBackAmount, roundingAmount and tipAmount, the
    /// three Money values, and the nullable strings and Guids.
    /// </summary>
    public CheckPayment(Guid id,
        DateTime created,
        DateTime modified,
        PaymentTypes paymentType,
        decimal amountPaid,
        string? externalReference,
        CheckPaymentStatuses status,
        Guid? terminalId,
        PaymentMethod paymentMethod,
        string? externalIdentifier,
        Guid clientId,
        DateTime? externalTimeStamp,
        DateTime? paymentDoneAt,
        CardPaymentErrorTypes? errorType,
        decimal cashBackAmount,
        decimal roundingAmount,
        decimal tipAmount,
        Guid tenantUserId,
        string? centralControlUnitSerial,
        bool isReceiptPrinted,
        string? invoiceReferenceNote,
        Money foreignCurrencyAmountToPay,
        Money foreignCurrencyCashBackAmount,
        Money foreignCurrencyRoundingAmount)
    {
        Id = id;
        Created = created;
        Modified = modified;
        PaymentType = paymentType;
        AmountPaid = amountPaid;
        ExternalReference = externalReference;
        Status = status;
        TerminalId = terminalId;
        PaymentMethod = paymentMethod;
        ExternalIdentifier = externalIdentifier;
        ClientId = clientId;
        ExternalTimeStamp = externalTimeStamp;
        PaymentDoneAt = paymentDoneAt;
        ErrorType = errorType;
        CashBackAmount = cashBackAmount;
        RoundingAmount = roundingAmount;
        ForeignCurrencyAmountToPay = foreignCurrencyAmountToPay;
        ForeignCurrencyCashBackAmount = foreignCurrencyCashBackAmount;
        ForeignCurrencyRoundingAmount = foreignCurrencyRoundingAmount;
        TipAmount = tipAmount;
        TenantUserId = tenantUserId;
        CentralControlUnitSerial = centralControlUnitSerial;
        IsReceiptPrinted = isReceiptPrinted;
        InvoiceReferenceNote = invoiceReferenceNote;
        ForeignCurrencyAmountToPay = foreignCurrencyAmountToPay;
        ForeignCurrencyCashBackAmount = foreignCurrencyCashBackAmount;
        ForeignCurrencyRoundingAmount = foreignCurrencyRoundingAmount;
    }

    /// <summary>
    /// Leaves Id, ClientId and TenantUserId as Guid.Empty, every decimal amount at zero, and the
    /// nullable fields null until set.
    /// </summary>
    public CheckPayment()
    {

    }

    public Guid Id { get; set; }
    public DateTime Created { get; set; }
    public DateTime Modified { get; set; }
    public PaymentTypes PaymentType { get; set; }
    public decimal AmountPaid { get; set; }
    public string? ExternalReference { get; set; }
    public CheckPaymentStatuses Status { get; set; }
    public Guid? TerminalId { get; set; }
    public PaymentMethod PaymentMethod { get; set; }
    public string? ExternalIdentifier { get; set; }
    public Guid ClientId { get; set; }
    public DateTime? ExternalTimeStamp { get; set; }
    public DateTime? PaymentDoneAt { get; set; }
    /// <summary>
    /// Nullable, so a payment can have no error type at all, separate from whatever its Status
    /// says.
    /// </summary>
    public CardPaymentErrorTypes? ErrorType { get; set; }
    public decimal CashBackAmount { get; set; }
    public decimal RoundingAmount { get; set; }
    public decimal TipAmount { get; set; }
    public Guid TenantUserId { get; set; }
    public string? CentralControlUnitSerial { get; set; }
    public bool IsReceiptPrinted { get; set; }
    public string? InvoiceReferenceNote { get; set; }
    public Money ForeignCurrencyAmountToPay { get; set; }
    public Money ForeignCurrencyCashBackAmount { get; set; }
    public Money ForeignCurrencyRoundingAmount { get; set; }
}
