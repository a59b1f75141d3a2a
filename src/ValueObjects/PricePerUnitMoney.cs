/*
 * Pairs a unit price and an additional price as Money values, each carrying its own currency.
 * Arithmetic applies the Money operators to the two parts in turn, and a lone null operand is
 * treated as absent. ToPricePerUnit strips the currencies to get back the plain decimal form. The
 * Zero factories build both parts from Money.Zero, with or without a currency, and the string
 * methods leave out the additional part when it is zero.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects
{
    [ProtoContract]
    public class PricePerUnitMoney : ValueObject<PricePerUnitMoney>
    {
        [Newtonsoft.Json.JsonConstructor]
        [System.Text.Json.Serialization.JsonConstructor]
        public PricePerUnitMoney(Money unitPrice, Money additionalPrice)
        {
            UnitPrice = unitPrice;
            AdditionalPrice = additionalPrice;
        }
        PricePerUnitMoney() { }

        [ProtoMember(1)]
        public Money UnitPrice { get; private set; }

        [ProtoMember(2)]
        public Money AdditionalPrice { get; private set; }

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public bool IsZeroAmount => UnitPrice.IsZeroAmount && AdditionalPrice.IsZeroAmount;

        public static PricePerUnitMoney operator +(PricePerUnitMoney a, PricePerUnitMoney b)
        {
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

            return new PricePerUnitMoney(a.UnitPrice + b.UnitPrice, a.AdditionalPrice + b.AdditionalPrice);
        }

        public static PricePerUnitMoney operator -(PricePerUnitMoney a, PricePerUnitMoney b)
        {
            if (b == null && a == null)
            {
                throw new ArgumentNullException($"Both values {nameof(a)} and {nameof(b)} cannot be null");
            }

            if (a == null)
            {
                // A null left side yields b with both amounts negated, each part keeping its own
                // currency code: (10, 2) in one currency gives (-10, -2) in that same currency.
                return new PricePerUnitMoney(new Money(b.UnitPrice.Amount * decimal.MinusOne, new CurrencyCode(b.UnitPrice.CurrencyCode)), new Money(b.AdditionalPrice.Amount * decimal.MinusOne, new CurrencyCode(b.AdditionalPrice.CurrencyCode)));
            }

            if (b == null)
            {
                return a.CopyOf();
            }

            // Each part is subtracted through the Money subtraction operator.
            return new PricePerUnitMoney(a.UnitPrice - b.UnitPrice, a.AdditionalPrice - b.AdditionalPrice);
        }

        public static PricePerUnitMoney Zero(string currencyCode)
        {
            return new PricePerUnitMoney(Money.Zero(currencyCode), Money.Zero(currencyCode));
        }
        public static PricePerUnitMoney Zero(CurrencyCode currencyCode)
        {
            // Each part gets its own copy of the currency code.
            return new PricePerUnitMoney(Money.Zero(currencyCode.CopyOf()), Money.Zero(currencyCode.CopyOf()));
        }
        public static PricePerUnitMoney Zero()
        {
            return new PricePerUnitMoney(Money.Zero(), Money.Zero());
        }

        public PricePerUnit ToPricePerUnit()
        {
            // Keeps only the amounts and drops the currencies, so converting back needs a currency
            // supplied again through PricePerUnit.ToPricePerUnitMoney.
            return new PricePerUnit(UnitPrice.Amount, AdditionalPrice.Amount);
        }

        public override PricePerUnitMoney? CopyOf()
        {
            // When both parts are unset there is nothing to copy, so null is returned.
            if(UnitPrice == null && AdditionalPrice == null)
            {
                return null;
            }

            return new PricePerUnitMoney(UnitPrice.CopyOf(), AdditionalPrice.CopyOf());
        }

        public override string ToString()
        {
            // The null test comes first, so AdditionalPrice.CurrencyCode is only read on a
            // non-null part. A zero additional price in its own currency prints just the unit
            // price; otherwise the two parts are joined as "unit + additional".
            if(AdditionalPrice == null || AdditionalPrice == Money.Zero(AdditionalPrice.CurrencyCode))
            {
                return UnitPrice.ToString();
            }

            return $"{UnitPrice} + {AdditionalPrice}";
        }

        public string ToStringWithoutCurrency()
        {
            // Follows the same rule as ToString, but uses the currency-free form of each part.
            if (AdditionalPrice == null || AdditionalPrice == Money.Zero(AdditionalPrice.CurrencyCode))
            {
                return UnitPrice.ToStringWithoutCurrency();
            }
            return UnitPrice.ToStringWithoutCurrency() + " + " + AdditionalPrice.ToStringWithoutCurrency();
        }

        protected override IEnumerable<object> GetEqualityComponents()
        {
            yield return UnitPrice;
            yield return AdditionalPrice;
        }
    }
}
