/*
 * Holds one payment applied to a check, with every amount as Money: the amount itself, rounding,
 * tip, cash back, and the foreign-currency amount to pay, cash back and rounding. Instances are
 * filled once, either by the Newtonsoft.Json constructor or by protobuf-net through the private
 * constructor and private setters.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Models.Checks;

[ProtoContract]
public class CheckPayment : IAuditLogDto
{
    [JsonConstructor]
    public CheckPayment(
        Guid id,
        Money amount,
        PaymentMethod paymentMethod,
        Money roundingAmount,
        Money tipAmount,
        Money foreignCurrencyAmountToPay,
        Money cashBackAmount,
        Money foreignCurrencyCashBackAmount,
        Money foreignCurrencyRoundingAmount)
    {
        Id = id;
        Amount = amount;
        PaymentMethod = paymentMethod;
        RoundingAmount = roundingAmount;
        TipAmount = tipAmount;
        ForeignCurrencyAmountToPay = foreignCurrencyAmountToPay;
        CashBackAmount = cashBackAmount;
        ForeignCurrencyCashBackAmount = foreignCurrencyCashBackAmount;
        ForeignCurrencyRoundingAmount = foreignCurrencyRoundingAmount;
    }

    // ProtoBuf requires a constructor
    private CheckPayment()
    {
    }

    [ProtoMember(1)]
    public Guid Id { get; private set; }

    [ProtoMember(2)]
    public Money Amount { get; private set; }

    [ProtoMember(3)]
    public PaymentMethod PaymentMethod { get; private set; }

    [ProtoMember(4)]
    public Money RoundingAmount { get; private set; }

    [ProtoMember(5)]
    public Money TipAmount { get; private set; }

    [ProtoMember(6)]
    public Money ForeignCurrencyAmountToPay { get; private set; }

    /// <summary>
    /// Tag 7 is CashBackAmount here, while in CheckRefund tag 7 is ForeignCurrencyCashBackAmount.
    /// The two types share most member names but not their wire layout, so bytes written as one
    /// must not be read as the other.
    /// </summary>
    [ProtoMember(7)]
    public Money CashBackAmount { get; private set; }

    [ProtoMember(8)]
    public Money ForeignCurrencyCashBackAmount { get; private set; }

    [ProtoMember(9)]
    public Money ForeignCurrencyRoundingAmount { get; private set; }
}
