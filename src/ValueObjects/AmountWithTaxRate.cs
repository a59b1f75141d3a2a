/*
 * Carries a tax rate with two decimal sums, Amount and PriceInclTax, and provides the arithmetic
 * to scale them, take absolute values and accumulate them per rate. AddTaxRateValues merges one
 * list into another by matching TaxRate, and uses the multiply operator for rates it has not seen
 * yet. ToMoneyWithTaxRate and the MoneyWithTaxRate constructor convert to and from the
 * currency-bearing form.
 */
using ProtoBuf;
using Newtonsoft.Json;
namespace Weltetor.Wildcat.Shared.ValueObjects;

[ProtoContract]
public class AmountWithTaxRate : ValueObject<AmountWithTaxRate>
{
    /// <summary>
    /// The parameter order is rate, amount, price, which differs from the protobuf tag order below
    /// (Amount 1, TaxRate 2).
    /// </summary>
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public AmountWithTaxRate(decimal taxRate, decimal amount, decimal priceInclTax)
    {
        TaxRate = taxRate;
        Amount = amount;
        PriceInclTax = priceInclTax;
    }
    public AmountWithTaxRate(MoneyWithTaxRate moneyWithTaxRate)
    {
        Amount = moneyWithTaxRate.Amount.Amount;
        TaxRate = moneyWithTaxRate.TaxRate;
        PriceInclTax = moneyWithTaxRate.PriceInclTax.Amount;
    }
    private AmountWithTaxRate()
    {
    }
    [ProtoMember(tag: 1)] public decimal Amount { get; set; }
    [ProtoMember(tag: 2)] public decimal TaxRate { get; set; }
    [ProtoMember(tag: 3)] public decimal PriceInclTax { get; set; }
    /// <summary>
    /// This value is derived and not serialized: with PriceInclTax 119 and Amount 19 it gives 100.
    /// </summary>
    [ProtoIgnore] [JsonIgnore] public decimal PriceExclTax => PriceInclTax - Amount;
    /// <summary>
    /// Scaling keeps TaxRate and multiplies both sums; a null operand throws ArgumentNullException.
    /// </summary>
    public static AmountWithTaxRate operator *(AmountWithTaxRate amountWithTaxRate, decimal multiplier) =>
          amountWithTaxRate is null
              ? throw new ArgumentNullException(nameof(amountWithTaxRate))
              : new AmountWithTaxRate(amountWithTaxRate.TaxRate, amountWithTaxRate.Amount * multiplier, amountWithTaxRate.PriceInclTax * multiplier);
    public static AmountWithTaxRate operator *(decimal multiplier, AmountWithTaxRate amountWithTaxRate) =>
          amountWithTaxRate is null
              ? throw new ArgumentNullException(nameof(amountWithTaxRate))
              : new AmountWithTaxRate(amountWithTaxRate.TaxRate, amountWithTaxRate.Amount * multiplier, amountWithTaxRate.PriceInclTax * multiplier);
    /// <summary>
    /// Mutates and returns the same amounts list. Each incoming entry is added to the first entry
    /// with an equal rate, or appended scaled if no rate matches. For example, {19, 19, 119} plus
    /// {19, 1.9, 11.9} with multiplier 2 becomes {19, 22.8, 142.8}. A negative multiplier
    /// subtracts.
    /// </summary>
    public static List<AmountWithTaxRate> AddTaxRateValues(List<AmountWithTaxRate> amounts, IEnumerable<AmountWithTaxRate> taxAmounts, decimal multiplier = 1)
    {
        foreach (var taxAmount in taxAmounts)
        {
            var index = amounts
                .FindIndex(i => i.MatchesRate(taxAmount));

            if (index == -1)
            {
                amounts.Add(taxAmount * multiplier);
            }
            else
            {
                amounts[index] = new AmountWithTaxRate(
                    amounts[index].TaxRate,
                    amounts[index].Amount + taxAmount.Amount * multiplier,
                    amounts[index].PriceInclTax + taxAmount.PriceInclTax * multiplier
                );
            }
        }
        return amounts;
    }
    /// <summary>
    /// Decimal equality ignores scale, so rates 19 and 19.00 match.
    /// </summary>
    public bool MatchesRate(AmountWithTaxRate taxAmount)
    {
        return this.TaxRate == taxAmount.TaxRate;
    }
    public AmountWithTaxRate Abs()
    {
        return new AmountWithTaxRate(TaxRate, Math.Abs(Amount), Math.Abs(PriceInclTax));
    }
    public override AmountWithTaxRate CopyOf()
    {
        return new AmountWithTaxRate(TaxRate, Amount, PriceInclTax);
    }
    public MoneyWithTaxRate ToMoneyWithTaxRate(CurrencyCode currencyCode)
    {
        return new MoneyWithTaxRate(TaxRate, new Money(Amount, currencyCode), new Money(PriceInclTax, currencyCode));
    }
    protected override IEnumerable<object?> GetEqualityComponents()
    {
        yield return Amount;
        yield return TaxRate;
        yield return PriceInclTax;
    }
}
