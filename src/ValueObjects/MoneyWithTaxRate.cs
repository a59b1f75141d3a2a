/*
 * Holds one tax line: a tax rate with two Money values, where Amount is the part that PriceExclTax
 * subtracts from PriceInclTax. Instances come from JSON through the three-value constructor, from
 * protobuf through the private constructor, or from an AmountWithTaxRate plus a currency. Equality
 * compares the rate and both Money values.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.Enums;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects
{
    /// <summary>
    /// AmountWithTaxRate
    /// </summary>
    [ProtoContract]
    public class MoneyWithTaxRate : ValueObject<MoneyWithTaxRate>
    {
        [JsonConstructor]
        [System.Text.Json.Serialization.JsonConstructor]
        public MoneyWithTaxRate(decimal taxRate, Money amount, Money priceInclTax)
        {
            TaxRate = taxRate;
            Amount = amount;
            PriceInclTax = priceInclTax;
        }

        public MoneyWithTaxRate(AmountWithTaxRate amountWithTaxRate, CurrencyCode currency)
        {
            Amount = new Money(amountWithTaxRate.Amount, currency);
            TaxRate = amountWithTaxRate.TaxRate;
            PriceInclTax = new Money(amountWithTaxRate.PriceInclTax, currency);
        }


        // For protobuf-net
        private MoneyWithTaxRate()
        {
        }

        [ProtoMember(1)]
        public Money Amount { get; set; }
        
        [ProtoMember(2)]
        public decimal TaxRate { get; set; }

        [ProtoMember(3)]
        public Money PriceInclTax { get; set; }

        /// <summary>
        /// Uses Money subtraction, so an Unknown currency or a zero amount takes the other side's
        /// currency. Two different non-zero currencies throw ArgumentException, and a null Amount
        /// returns a copy of PriceInclTax.
        /// </summary>
        [ProtoIgnore]
        [JsonIgnore]
        public Money PriceExclTax => PriceInclTax != null ? PriceInclTax - Amount : null;

        /// <summary>
        /// Needs taxAmount and both Amount values to be non-null; PriceInclTax is not compared.
        /// </summary>
        public bool MatchesRate(MoneyWithTaxRate taxAmount)
        {
            return TaxRate == taxAmount.TaxRate
                && Amount.CurrencyCode == taxAmount.Amount.CurrencyCode;
        }

        public MoneyWithTaxRate Abs()
        {
            return new MoneyWithTaxRate(TaxRate, Amount.Abs(), PriceInclTax?.Abs());
        }

        public override MoneyWithTaxRate CopyOf()
        {
            return new MoneyWithTaxRate(TaxRate, Amount, PriceInclTax);
        }

        protected override IEnumerable<object> GetEqualityComponents()
        {
            yield return Amount;
            yield return TaxRate;
            yield return PriceInclTax;
        }
    }
}
