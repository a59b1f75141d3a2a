/*
 * Represents an amount as a decimal kept to three decimal places. Every constructor call rounds,
 * and every arithmetic operator builds its result through that constructor, so sums, products and
 * quotients are rounded to thousandths too. The operators share one null convention: two nulls
 * throw, a single null is skipped for +, - and *, and in comparisons null ranks below any
 * instance. Division, by contrast, requires both operands. The named constants from SmallestUnit
 * to Ten are rebuilt on each access.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects
{
    [ProtoContract]
    public class Quantity : ValueObject<Quantity>
    {
        [Newtonsoft.Json.JsonConstructor]
        [System.Text.Json.Serialization.JsonConstructor]
        public Quantity(decimal value)
        {
            // Math.Round defaults to banker's rounding, which sends a midpoint to the even last
            // digit: 1.0005 becomes 1.000 and 1.0015 becomes 1.002.
            Value = Math.Round(value, 3);
        }

        Quantity() { }
        /// <summary>
        /// 0.001 is the finest step the three-decimal rounding can keep.
        /// </summary>
        public static Quantity SmallestUnit => new(0.001M);

        public static Quantity Zero => new(decimal.Zero);

        public static Quantity One => new(decimal.One);

        public static Quantity Two => new(2M);

        public static Quantity Three => new(3M);

        public static Quantity Four => new(4M);

        public static Quantity Five => new(5M);

        public static Quantity Six => new(6M);

        public static Quantity Seven => new(7M);

        public static Quantity Eight => new(8M);

        public static Quantity Nine => new(9M);

        public static Quantity Ten => new(10M);

        [ProtoMember(1)]
        public decimal Value { get; private set; }

        public static Quantity operator +(Quantity a, Quantity b)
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

            return new Quantity(a.Value + b.Value);
        }

        public static Quantity operator -(Quantity a, Quantity b)
        {
            if (b == null && a == null)
            {
                throw new ArgumentNullException($"Both values {nameof(a)} and {nameof(b)} cannot be null");
            }

            if (a == null)
            {
                // null - b gives the negation of b, for example null - 2.5 = -2.5.
                return new Quantity(b.Value * decimal.MinusOne);
            }

            if (b == null)
            {
                return a.CopyOf();
            }

            return new Quantity(a.Value - b.Value);
        }

        public static Quantity operator *(Quantity a, Quantity b)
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

            // The product is rounded again: 1.25 * 1.25 = 1.5625 becomes 1.562, because the
            // midpoint rounds to the even digit.
            return new Quantity(a.Value * b.Value);
        }

        public static Quantity operator /(Quantity a, Quantity b)
        {
            // Unlike the other operators, a single null operand is not skipped here; both must be
            // present and the divisor must be non-zero.
            if (b == null || a == null)
            {
                throw new ArgumentNullException($"Neither of the values {nameof(a)} or {nameof(b)} can be null");
            }

            if (b.Value == decimal.Zero)
            {
                throw new ArgumentException("Cannot divide by zero");
            }

            // The quotient is rounded to three places: 1 / 3 = 0.333 and 2 / 3 = 0.667.
            return new Quantity(a.Value / b.Value);
        }

        public static Quantity operator /(Quantity a, decimal b)
        {
            if (a == null)
            {
                throw new ArgumentNullException($"Value {nameof(a)} cannot be null");
            }

            if (b == decimal.Zero)
            {
                throw new ArgumentException("Cannot divide by zero");
            }

            // The same rounding applies with a plain decimal divisor: 10 / 4 = 2.5.
            return new Quantity(a.Value / b);
        }

        public static bool operator >(Quantity a, Quantity b)
        {
            if (b == null && a == null)
            {
                throw new ArgumentNullException($"Both values {nameof(a)} and {nameof(b)} cannot be null");
            }

            // A null operand ranks below any instance, so null > x is false and x > null is true.
            if (a == null)
            {
                return false;
            }

            if (b == null)
            {
                return true;
            }

            return a.Value > b.Value;
        }

        public static bool operator <(Quantity a, Quantity b)
        {
            if (b == null && a == null)
            {
                throw new ArgumentNullException($"Both values {nameof(a)} and {nameof(b)} cannot be null");
            }

            // Mirrors the > operator with null ranked lowest, so null < x is true.
            if (a == null)
            {
                return true;
            }

            if (b == null)
            {
                return false;
            }

            return a.Value < b.Value;
        }

        public static bool operator <=(Quantity a, Quantity b)
        {
            if (b == null && a == null)
            {
                throw new ArgumentNullException($"Both values {nameof(a)} and {nameof(b)} cannot be null");
            }

            // null <= x is true even though null is not equal to x.
            if (a == null)
            {
                return true;
            }

            if (b == null)
            {
                return false;
            }

            return a.Value <= b.Value;
        }

        public static bool operator >=(Quantity a, Quantity b)
        {
            if (b == null && a == null)
            {
                throw new ArgumentNullException($"Both values {nameof(a)} and {nameof(b)} cannot be null");
            }

            // x >= null is true and null >= x is false.
            if (a == null)
            {
                return false;
            }

            if (b == null)
            {
                return true;
            }

            return a.Value >= b.Value;
        }

        public Quantity Abs()
        {
            // Returns the absolute value, so -2.5 becomes 2.5.
            return new Quantity(Math.Abs(Value));
        }

        public override Quantity CopyOf()
        {
            return new Quantity(Value);
        }

        public override string ToString()
        {
            // Formats in the current culture with up to three decimals and trailing zeros dropped,
            // so 2.500 prints as 2.5 and 3.000 as 3. Cultures whose negative sign is the Unicode
            // minus U+2212 get an ASCII hyphen instead.
            return string.Format("{0:0.###}", Value).Replace('−', '-');
        }

        public override int GetHashCode()
        {
            // The hash depends on Value alone, matching EqualsCore.
            return 23 + Value.GetHashCode();
        }

        protected override IEnumerable<object> GetEqualityComponents()
        {
            yield return Value;
        }

        protected override bool EqualsCore(Quantity other)
        {
            return Value == other.Value;
        }
    }
}
