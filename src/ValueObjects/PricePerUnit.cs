/*
 * Holds a per-unit price as two decimal amounts, a unit price and an additional price, with no
 * currency attached. The + and - operators combine two instances part by part and treat a single
 * null operand as absent. ToPricePerUnitMoney attaches a currency to produce the Money-based
 * counterpart. Protobuf tags 1 and 2 and the JSON constructor fix how the two amounts are
 * serialized.
 */
using Weltetor.Wildcat.Shared.Extensions;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects
{
    [ProtoContract]
    public class PricePerUnit : ValueObject<PricePerUnit>
    {
        [Newtonsoft.Json.JsonConstructor]
        [System.Text.Json.Serialization.JsonConstructor]
        public PricePerUnit(decimal unitPrice, decimal additionalPrice)
        {
            UnitPrice = unitPrice;
            AdditionalPrice = additionalPrice;
        }

        /// <summary>
        /// Private, so outside code can only build an instance through the public constructor with
        /// both amounts.
        /// </summary>
        PricePerUnit() { }

        /// <summary>
        /// Built anew on each read, so callers never share one zero instance.
        /// </summary>
        public static PricePerUnit Zero => new(decimal.Zero, decimal.Zero);

        [ProtoMember(1)]
        public decimal UnitPrice { get; private set; }

        [ProtoMember(2)]
        public decimal AdditionalPrice { get; private set; }

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public bool IsZeroAmount => UnitPrice == decimal.Zero && AdditionalPrice == decimal.Zero;

        public static PricePerUnit operator +(PricePerUnit a, PricePerUnit b)
        {
            // Only two nulls are an error; a single null operand acts as an empty term, and the
            // other side is returned as a copy so the result never aliases an input.
            if (b == null && a == null)
            {
                throw new ArgumentNullException($"Both values {nameof(a)} and {nameof(b)} cannot be null");
            }

            if (a == null)
            {
                return b.CopyOf();
            }

            if (b == null)
            {
                return a.CopyOf();
            }

            return new PricePerUnit(a.UnitPrice + b.UnitPrice, a.AdditionalPrice + b.AdditionalPrice);
        }

        public static PricePerUnit operator -(PricePerUnit a, PricePerUnit b)
        {
            if (b == null && a == null)
            {
                throw new ArgumentNullException($"Both values {nameof(a)} and {nameof(b)} cannot be null");
            }

            if (a == null)
            {
                // A null left side means 0 - b: for b = (10, 2) the result is (-10, -2).
                return new PricePerUnit(b.UnitPrice * decimal.MinusOne, b.AdditionalPrice * decimal.MinusOne);
            }

            if (b == null)
            {
                return a.CopyOf();
            }

            return new PricePerUnit(a.UnitPrice - b.UnitPrice, a.AdditionalPrice - b.AdditionalPrice);
        }

        public PricePerUnitMoney ToPricePerUnitMoney(CurrencyCode currencyCode)
        {
            // Each Money gets its own copy of the currency code rather than sharing the argument.
            return new PricePerUnitMoney(new Money(UnitPrice, currencyCode.CopyOf()), new Money(AdditionalPrice, currencyCode.CopyOf()));
        }
        
        public override PricePerUnit CopyOf()
        {
            return new PricePerUnit(UnitPrice, AdditionalPrice);
        }

        public override string ToString()
        {
            return UnitPrice.ToStringAsMoney() + " + " + AdditionalPrice.ToStringAsMoney();
        }
        public string ToStringWithCurrency(CurrencyCode currencyCode)
        {
            return UnitPrice.ToStringAsMoneyWithCurrency(currencyCode) + " + " + AdditionalPrice.ToStringAsMoneyWithCurrency(currencyCode);
        }

        public override int GetHashCode()
        {
            // Mixes both amounts in order, so swapping them generally changes the hash; EqualsCore
            // compares the same two amounts, so equal instances hash alike.
            return ((23 + UnitPrice.GetHashCode()) * 23) + AdditionalPrice.GetHashCode();
        }

        protected override IEnumerable<object> GetEqualityComponents()
        {
            yield return UnitPrice;
            yield return AdditionalPrice;
        }

        protected override bool EqualsCore(PricePerUnit other)
        {
            return UnitPrice == other.UnitPrice && AdditionalPrice == other.AdditionalPrice;
        }
    }
}
