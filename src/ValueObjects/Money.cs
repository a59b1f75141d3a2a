using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using ProtoBuf;
using Weltetor.Wildcat.Shared.Extensions;

namespace Weltetor.Wildcat.Shared.ValueObjects
{
    /// <summary>
    /// Money is an amount and a currency type.
    /// </summary>
    [ProtoContract]
    public class Money : ValueObject<Money>
    {
        /// <summary>
        /// Backing field so the Amount setter can trim the value to 28 significant digits before it
        /// is stored; every constructor and operator passes through that setter.
        /// </summary>
        private decimal _amount;
        public Money(decimal amount, CurrencyCode currency)
        {
            // A null currency falls back to Unknown here, unlike the decimal? overloads, which
            // throw on a null currency.
            if (currency == null)
            {
                currency = Shared.ValueObjects.CurrencyCode.Unknown;
            }

            this.Amount = amount;
            this.CurrencyCode = currency.Code;
        }

        /// <summary>
        /// Constructor used for JSON serialization, becase CurrencyCode class is difficult to parse from JSON
        /// </summary>
        [System.Text.Json.Serialization.JsonConstructor]
        [Newtonsoft.Json.JsonConstructor]
        public Money(decimal amount, string currencyCode)
        {
            this.Amount = amount;
            if (currencyCode == null)
            {
                CurrencyCode = Shared.ValueObjects.CurrencyCode.Unknown.Code;
            }
            else
            {
                // The code string goes through CurrencyCode so the stored text is whatever form
                // that type keeps in Code.
                var currency = new CurrencyCode(currencyCode);
                this.CurrencyCode = currency.Code;
            }
        }

        public Money(decimal? amount, CurrencyCode currency)
        {
            if (currency == null)
            {
                throw new ArgumentNullException(nameof(currency));
            }
            // A null amount becomes zero rather than failing, so a missing price reads as 0 in the
            // given currency.
            Amount = amount ?? 0;
            CurrencyCode = currency.Code;
        }

        public Money(decimal? amount, string currencyCode)
        {
            if (currencyCode == null)
            {
                throw new ArgumentNullException(nameof(currencyCode));
            }
            Amount = amount ?? 0;
            CurrencyCode = new CurrencyCode(currencyCode).Code;
        }

        /// <summary>
        /// Sums the amounts and takes the first known currency it meets. Currencies are not checked
        /// against each other, so mixed currencies add up silently. An empty sequence gives 0 with
        /// Unknown currency.
        /// </summary>
        public Money(IEnumerable<Money> moneySum)
        {
            CurrencyCode = Shared.ValueObjects.CurrencyCode.Unknown.Code;
            foreach (var moneyAmount in moneySum)
            {
                Amount += moneyAmount.Amount;

                // Only replaced while still Unknown, so later items never override the first known
                // currency.
                if (CurrencyCode == Shared.ValueObjects.CurrencyCode.Unknown.Code)
                {
                    CurrencyCode = moneyAmount.CurrencyCode;
                }
            }
        }

        // For protobuf-net
        private Money()
        {
        }

        /// <summary>
        /// Copies the stored fields as they are, so operators can align currencies without touching the operands.
        /// </summary>
        private static Money DetachedCopy(Money money)
        {
            return money is null ? null : new Money { _amount = money._amount, CurrencyCode = money.CurrencyCode };
        }

        /// <summary>
        /// Default tolerance for callers of Equals(object, decimal); EqualsCore and the operators
        /// compare amounts exactly.
        /// </summary>
        public static decimal EqualityMargin => 0.000001M;

        /// <summary>
        /// To make it possible to handle extremely high amounts with decimal precision these are limited to 28 significant digits in total.
        /// It is easing the protobuf serialization when the decimal value is too much. 
        /// E.q: The 'decimal.MaxValue' has 29 significant digits that could not be handled and serialized properly. 
        /// This leads all REDIS cached operations to fail.
        /// </summary>
        [ProtoMember(1)]
        public decimal Amount
        {
            get => _amount;
            private set
            {
                // Counting digits on the invariant string of the absolute value means the separator
                // is always '.', whatever the current culture, and a minus sign never counts as a
                // digit before the point.
                var invariantFormat = Math.Abs(value).ToString(CultureInfo.InvariantCulture);
                var significantDigits = invariantFormat.Replace(".", string.Empty);
                if (significantDigits.Length > 28)
                {
                    // Digits before the point. With no point the whole string is integer digits.
                    var decimalIndex = invariantFormat.IndexOf('.') == -1
                        ? significantDigits.Length
                        : invariantFormat.IndexOf('.');

                    // Keeps at most 28 digits overall. For example 12 integer digits leave 16
                    // decimals; 28 or more integer digits leave 0.
                    int roundingDigits = Math.Max(0, 28 - decimalIndex);

                    // Banker's rounding, so an exact midpoint goes to the even neighbour.
                    _amount = Math.Round(value, roundingDigits, MidpointRounding.ToEven);

                    return;
                }

                _amount = value;
            }
        }

        [ProtoMember(2)]
        public string CurrencyCode { get; private set; }

        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public bool IsZeroAmount => Amount == decimal.Zero; // 0 == (Money) NULL, 0 != NULL

        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public bool IsPositive => Amount.IsPositive();

        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public bool IsNegative => Amount.IsNegative();

        /// <summary>
        /// + operator. There is support for operating with a NULL Money as it is set to 0 Kr.
        /// </summary>
        public static Money operator +(Money a, Money b)
        {
            a = DetachedCopy(a);
            b = DetachedCopy(b);
            // One null operand counts as zero, so the other one is returned as a copy. Both null
            // cannot be resolved and throws.
            if (b == null && a == null)
            {
                throw new ArgumentNullException("Both values a and b cannot be null");
            }

            if (a == null)
            {
                return b.CopyOf();
            }

            if (b == null)
            {
                return a.CopyOf();
            }

            //When performing operations on Money it is not natural to take double conversion into account. So, to support this we need corrections with unknown currency
            if (a.CurrencyCode == null && b.CurrencyCode != null
                || a.CurrencyCode == Shared.ValueObjects.CurrencyCode.Unknown.Code && b.CurrencyCode != Shared.ValueObjects.CurrencyCode.Unknown.Code)
            {
                a.CurrencyCode = b.CurrencyCode;
            }

            if (b.CurrencyCode == null && a.CurrencyCode != null
                || b.CurrencyCode == Shared.ValueObjects.CurrencyCode.Unknown.Code && a.CurrencyCode != Shared.ValueObjects.CurrencyCode.Unknown.Code)
            {
                b.CurrencyCode = a.CurrencyCode;
            }

            // Different known currencies are only accepted when one side is zero. Otherwise the
            // call throws rather than converting.
            if (a.CurrencyCode != b.CurrencyCode)
            {
                //If amount is zero the currency does not matter.
                if (a.Amount == decimal.Zero)
                {
                    a.CurrencyCode = b.CurrencyCode;
                }
                else if (b.Amount == decimal.Zero)
                {
                    b.CurrencyCode = a.CurrencyCode;
                }
                else
                {
                    var exceptionMessage = $"Operators can only be performed on prices with same currency, {a} and {b}";
                    throw new ArgumentException(exceptionMessage);
                }
            }

            return new Money(a.Amount + b.Amount, new CurrencyCode(a.CurrencyCode));
        }

        /// <summary>
        /// No currency check and no null check; a null a throws NullReferenceException.
        /// </summary>
        public static Money operator +(Money a, decimal b)
        {
            return new Money(a.Amount + b, new CurrencyCode(a.CurrencyCode));
        }

        /// <summary>
        /// Returns a plain decimal, so the currency is dropped.
        /// </summary>
        public static decimal operator +(decimal a, Money b)
        {
            return a + b.Amount;
        }

        /// <summary>
        /// - operator. There is support for operating with a NULL Money as it is set to 0 {currency}.
        /// </summary>
        public static Money operator -(Money a, Money b)
        {
            a = DetachedCopy(a);
            b = DetachedCopy(b);
            if (b == null && a == null)
            {
                throw new ArgumentNullException("Both values a and b cannot be null");
            }

            // A null minuend counts as zero, so the result is the negated b.
            if (a == null)
            {
                return new Money(b.Amount * decimal.MinusOne, new CurrencyCode(b.CurrencyCode));
            }

            if (b == null)
            {
                return a.CopyOf();
            }

            //When performing operations on Money it is not natural to take double conversion into account. So, to support this we need corrections with unknown currency
            if (a.CurrencyCode == null && b.CurrencyCode != null
                || a.CurrencyCode == Shared.ValueObjects.CurrencyCode.Unknown.Code && b.CurrencyCode != Shared.ValueObjects.CurrencyCode.Unknown.Code)
            {
                a.CurrencyCode = b.CurrencyCode;
            }

            if (b.CurrencyCode == null && a.CurrencyCode != null
                || b.CurrencyCode == Shared.ValueObjects.CurrencyCode.Unknown.Code && a.CurrencyCode != Shared.ValueObjects.CurrencyCode.Unknown.Code)
            {
                b.CurrencyCode = a.CurrencyCode;
            }

            if (a.CurrencyCode != b.CurrencyCode)
            {
                //If amount is zero the currency does not matter.
                if (a.Amount == decimal.Zero)
                {
                    a.CurrencyCode = b.CurrencyCode;
                }
                else if (b.Amount == decimal.Zero)
                {
                    b.CurrencyCode = a.CurrencyCode;
                }
                else
                {
                    var exceptionMessage = $"Operators can only be performed on prices with same currency, {a} and {b}";
                    throw new ArgumentException(exceptionMessage);
                }
            }

            return new Money(a.Amount - b.Amount, new CurrencyCode(a.CurrencyCode));
        }

        public static Money operator -(Money a, decimal b)
        {
            return new Money(a.Amount - b, new CurrencyCode(a.CurrencyCode));
        }

        public static decimal operator -(decimal a, Money b)
        {
            return a - b.Amount;
        }

        /// <summary>
        /// < operator. There is support for operating with a NULL Money and treated as lowest possible amount.
        /// </summary>
        public static bool operator <(Money a, Money b)
        {
            a = DetachedCopy(a);
            b = DetachedCopy(b);
            if (b == null && a == null)
            {
                throw new ArgumentNullException("Both values a and b cannot be null");
            }

            //NULL is less than any number
            if (a == null)
            {
                return true;
            }

            //Any number is bigger than NULL
            if (b == null)
            {
                return false;
            }

            //When performing operations on Money it is not natural to take double conversion into account. So, to support this we need corrections with unknown currency.
            if (a.CurrencyCode == null && b.CurrencyCode != null
                || a.CurrencyCode == Shared.ValueObjects.CurrencyCode.Unknown.Code && b.CurrencyCode != Shared.ValueObjects.CurrencyCode.Unknown.Code)
            {
                a.CurrencyCode = b.CurrencyCode;
            }

            if (b.CurrencyCode == null && a.CurrencyCode != null
                || b.CurrencyCode == Shared.ValueObjects.CurrencyCode.Unknown.Code && a.CurrencyCode != Shared.ValueObjects.CurrencyCode.Unknown.Code)
            {
                b.CurrencyCode = a.CurrencyCode;
            }

            // Comparing a zero amount with another currency takes on that currency, on a local
            // copy used for this comparison only.
            if (a.CurrencyCode != b.CurrencyCode)
            {
                //If amount is zero the currency does not matter.
                if (a.Amount == decimal.Zero)
                {
                    a.CurrencyCode = b.CurrencyCode;
                }
                else if (b.Amount == decimal.Zero)
                {
                    b.CurrencyCode = a.CurrencyCode;
                }
                else
                {
                    var exceptionMessage = $"Operators can only be performed on prices with same currency, {a} and {b}";
                    throw new ArgumentException(exceptionMessage);
                }
            }

            return a.Amount < b.Amount;
        }

        /// <summary>
        /// <= operator. There is support for operating with a NULL Money and treated as lowest possible amount.
        /// </summary>
        public static bool operator <=(Money a, Money b)
        {
            a = DetachedCopy(a);
            b = DetachedCopy(b);
            if (b == null && a == null)
            {
                throw new ArgumentNullException("Both values a and b cannot be null");
            }

            //NULL is less than any number
            if (a == null)
            {
                return true;
            }

            //Any number is bigger than NULL
            if (b == null)
            {
                return false;
            }

            //When performing operations on Money it is not natural to take double conversion into account. So, to support this we need corrections with unknown currency.
            if (a.CurrencyCode == null && b.CurrencyCode != null
                || a.CurrencyCode == Shared.ValueObjects.CurrencyCode.Unknown.Code && b.CurrencyCode != Shared.ValueObjects.CurrencyCode.Unknown.Code)
            {
                a.CurrencyCode = b.CurrencyCode;
            }

            if (b.CurrencyCode == null && a.CurrencyCode != null
                || b.CurrencyCode == Shared.ValueObjects.CurrencyCode.Unknown.Code && a.CurrencyCode != Shared.ValueObjects.CurrencyCode.Unknown.Code)
            {
                b.CurrencyCode = a.CurrencyCode;
            }

            if (a.CurrencyCode != b.CurrencyCode)
            {
                //If amount is zero the currency does not matter.
                if (a.Amount == decimal.Zero)
                {
                    a.CurrencyCode = b.CurrencyCode;
                }
                else if (b.Amount == decimal.Zero)
                {
                    b.CurrencyCode = a.CurrencyCode;
                }
                else
                {
                    var exceptionMessage = $"Operators can only be performed on prices with same currency, {a} and {b}";
                    throw new ArgumentException(exceptionMessage);
                }
            }

            return a.Amount <= b.Amount;
        }

        /// <summary>
        /// > operator. There is support for operating with a NULL Money and treated as lowest possible amount.
        /// </summary>
        public static bool operator >(Money a, Money b)
        {
            a = DetachedCopy(a);
            b = DetachedCopy(b);
            if (b == null && a == null)
            {
                throw new ArgumentNullException("Both values a and b cannot be null");
            }

            //NULL is less than any number
            if (a == null)
            {
                return false;
            }

            //Any number is bigger than NULL
            if (b == null)
            {
                return true;
            }

            //When performing operations on Money it is not natural to take double conversion into account. So, to support this we need corrections with unknown currency.
            if (a.CurrencyCode == null && b.CurrencyCode != null
                || a.CurrencyCode == Shared.ValueObjects.CurrencyCode.Unknown.Code && b.CurrencyCode != Shared.ValueObjects.CurrencyCode.Unknown.Code)
            {
                a.CurrencyCode = b.CurrencyCode;
            }

            if (b.CurrencyCode == null && a.CurrencyCode != null
                || b.CurrencyCode == Shared.ValueObjects.CurrencyCode.Unknown.Code && a.CurrencyCode != Shared.ValueObjects.CurrencyCode.Unknown.Code)
            {
                b.CurrencyCode = a.CurrencyCode;
            }

            if (a.CurrencyCode != b.CurrencyCode)
            {
                //If amount is zero the currency does not matter.
                if (a.Amount == decimal.Zero)
                {
                    a.CurrencyCode = b.CurrencyCode;
                }
                else if (b.Amount == decimal.Zero)
                {
                    b.CurrencyCode = a.CurrencyCode;
                }
                else
                {
                    var exceptionMessage = $"Operators can only be performed on prices with same currency, {a} and {b}";
                    throw new ArgumentException(exceptionMessage);
                }
            }

            return a.Amount > b.Amount;
        }

        /// <summary>
        /// >= operator. There is support for operating with a NULL Money and treated as lowest possible amount.
        /// </summary>
        public static bool operator >=(Money a, Money b)
        {
            a = DetachedCopy(a);
            b = DetachedCopy(b);
            if (b == null && a == null)
            {
                throw new ArgumentNullException("Both values a and b cannot be null");
            }

            //NULL is less than any number
            if (a == null)
            {
                return false;
            }

            //Any number is bigger than NULL
            if (b == null)
            {
                return true;
            }

            //When performing operations on Money it is not natural to take double conversion into account. So, to support this we need corrections with unknown currency.
            if (a.CurrencyCode == null && b.CurrencyCode != null
                || a.CurrencyCode == Shared.ValueObjects.CurrencyCode.Unknown.Code && b.CurrencyCode != Shared.ValueObjects.CurrencyCode.Unknown.Code)
            {
                a.CurrencyCode = b.CurrencyCode;
            }

            if (b.CurrencyCode == null && a.CurrencyCode != null
                || b.CurrencyCode == Shared.ValueObjects.CurrencyCode.Unknown.Code && a.CurrencyCode != Shared.ValueObjects.CurrencyCode.Unknown.Code)
            {
                b.CurrencyCode = a.CurrencyCode;
            }

            if (a.CurrencyCode != b.CurrencyCode)
            {
                //If amount is zero the currency does not matter.
                if (a.Amount == decimal.Zero)
                {
                    a.CurrencyCode = b.CurrencyCode;
                }
                else if (b.Amount == decimal.Zero)
                {
                    b.CurrencyCode = a.CurrencyCode;
                }
                else
                {
                    var exceptionMessage = $"Operators can only be performed on prices with same currency, {a} and {b}";
                    throw new ArgumentException(exceptionMessage);
                }
            }

            return a.Amount >= b.Amount;
        }

        public static Money operator /(Money a, decimal b)
        {
            // Dividing by zero throws DivideByZeroException, as plain decimal division does.
            return new Money(a.Amount / b, new CurrencyCode(a.CurrencyCode));
        }

        public static Money operator *(Money a, decimal b)
        {
            return new Money(a.Amount * b, new CurrencyCode(a.CurrencyCode));
        }

        public static Money Zero(string currencyCode)
        {
            return new Money(decimal.Zero, new CurrencyCode(currencyCode));
        }

        public static Money Zero(CurrencyCode currency)
        {
            return new Money(decimal.Zero, currency);
        }

        public static Money Zero()
        {
            return new Money(decimal.Zero, Shared.ValueObjects.CurrencyCode.Unknown);
        }

        /// <summary>
        /// Minor units at two decimals. For example 12.345 rounds to 12.34 (banker's rounding) and
        /// gives 1234.
        /// </summary>
        public long GetAmountLong()
        {
            return Convert.ToInt64(GetRounded() * 100);
        }

        public decimal GetRounded()
        {
            // Math.Round without a mode uses ToEven, so 0.125 becomes 0.12.
            return Math.Round(Amount, 2);
        }

        public bool Equals(object obj, decimal margin)
        {
            var other = obj as Money;

            if (other == null)
            {
                return false;
            }

            // Currency is ignored when either side is null, and compared without case. EqualsCore,
            // by contrast, is exact and case-sensitive.
            if (CurrencyCode != null && other.CurrencyCode != null && !CurrencyCode.Equals(other.CurrencyCode, StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }

            return Math.Abs(Amount - other.Amount) <= margin;
        }

        public override Money CopyOf()
        {
            return new Money(Amount, new CurrencyCode(CurrencyCode));
        }

        public Money FlipAmount()
        {
            return new Money(Amount * decimal.MinusOne, new CurrencyCode(CurrencyCode));
        }

        public Money CashRound()
        {
            var currency = new CurrencyCode(CurrencyCode);
            // The number of decimals comes from the currency, so cash rounding differs per
            // currency.
            var amount = Math.Round(Amount, currency.GetCashRoundingDecimals(), MidpointRounding.ToEven);
            return new Money(amount, currency);
        }

        public Money Abs()
        {
            return new Money(Math.Abs(Amount), this.CurrencyCode);
        }

        public override string ToString()
        {
            // N2 follows the current culture, so the separators vary by locale. Display only; this
            // is not the serialized form.
            return $"{Amount:N2} {this.CurrencyCode}"; //Sets two decimal precision
        }

        public string ToStringWithoutCurrency()
        {
            return $"{Amount:N2}"; //Sets two decimal precision
        }

        public override int GetHashCode()
        {
            // Hashes the same parts that EqualsCore compares, so equal values hash alike.
            return unchecked((23 + Amount.GetHashCode()) * 23 + (CurrencyCode?.GetHashCode() ?? 0));
        }

        protected override IEnumerable<object> GetEqualityComponents()
        {
            yield return Amount;
            yield return CurrencyCode;
        }

        protected override bool EqualsCore(Money other)
        {
            return this.Amount == other.Amount && this.CurrencyCode == other.CurrencyCode;
        }
    }
}
