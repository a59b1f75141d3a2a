/*
 * Holds a refund against a check, with the same Money amounts as a payment except the
 * home-currency cash back, which it lacks. It is built once, either via the Newtonsoft.Json
 * constructor or by protobuf-net through the private constructor, and nothing afterwards reassigns
 * its properties.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Models.Checks;

[ProtoContract]
public class CheckRefund : IAuditLogDto
{
    [JsonConstructor]
    public CheckRefund(
        Guid id,
        Money amount,
        PaymentMethod paymentMethod,
        Money roundingAmount,
        Money tipAmount,
        Money foreignCurrencyAmountToPay,
        Money foreignCurrencyCashBackAmount,
        Money foreignCurrencyRoundingAmount)
    {
        Id = id;
        Amount = amount;
        PaymentMethod = paymentMethod;
        RoundingAmount = roundingAmount;
        TipAmount = tipAmount;
        ForeignCurrencyAmountToPay = foreignCurrencyAmountToPay;
        ForeignCurrencyCashBackAmount = foreignCurrencyCashBackAmount;
        ForeignCurrencyRoundingAmount = foreignCurrencyRoundingAmount;
    }

    // ProtoBuf requires a constructor
    private CheckRefund()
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
    /// Without a CashBackAmount, tags 7 and 8 here hold what CheckPayment puts at tags 8 and 9.
    /// Renumbering any of them breaks refunds already serialized.
    /// </summary>
    [ProtoMember(7)]
    public Money ForeignCurrencyCashBackAmount { get; private set; }

    [ProtoMember(8)]
    public Money ForeignCurrencyRoundingAmount { get; private set; }
}
