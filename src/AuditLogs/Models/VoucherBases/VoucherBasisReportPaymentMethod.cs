/*
 * Holds one payment method line of a report part: the method's id and type, a display name, an
 * account number and two amounts.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Models.VoucherBases;

[ProtoContract]
public class VoucherBasisReportPaymentMethod : IAuditLogDto
{
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public VoucherBasisReportPaymentMethod(string paymentMethodId, PaymentMethodTypes paymentMethodType, Money amount, string accountNumber,
        string paymentMethodDisplayName, Money outletCurrencyAmount)
    {
        PaymentMethodId = paymentMethodId;
        PaymentMethodType = paymentMethodType;
        Amount = amount;
        AccountNumber = accountNumber;
        PaymentMethodDisplayName = paymentMethodDisplayName;
        OutletCurrencyAmount = outletCurrencyAmount;
    }

    /// <summary>
    /// PaymentMethodId is a string rather than a Guid like the ids in the sibling records, so its
    /// value is kept verbatim.
    /// </summary>
    [ProtoMember(1)]
    public string PaymentMethodId { get; private set; }

    [ProtoMember(2)]
    public PaymentMethodTypes PaymentMethodType { get; private set; }

    [ProtoMember(3)]
    public Money Amount { get; private set; }

    [ProtoMember(4)]
    public string AccountNumber { get; private set; }

    [ProtoMember(5)]
    public string PaymentMethodDisplayName { get; private set; }

    /// <summary>
    /// Amount and OutletCurrencyAmount are separate money values stored as passed; nothing here
    /// converts one into the other.
    /// </summary>
    [ProtoMember(6)]
    public Money OutletCurrencyAmount { get; private set; }

    private VoucherBasisReportPaymentMethod() { }
}
