/*
 * Wraps a non-negative int position used for ordering. Two constructors accept a nullable int or a
 * nullable long; both map null to 0 and reject negatives, and the long one also rejects values
 * above int.MaxValue. The comparison operators require two non-null operands, whereas CompareTo
 * ranks null below any position, so positions can be sorted through IComparable.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects
{
    [ProtoContract]
    public class SortPosition : ValueObject<SortPosition>, IComparable
    {
        [Newtonsoft.Json.JsonConstructor]
        [System.Text.Json.Serialization.JsonConstructor]
        public SortPosition(int? position)
        {
            // A null position makes this comparison false, so null passes and becomes 0 below.
            if (position < 0)
            {
                throw new ArgumentOutOfRangeException($"{nameof(position)} cannot be less than zero");
            }

            Position = position.GetValueOrDefault();
        }

        public SortPosition(long? position)
        {
            if (position < 0)
            {
                throw new ArgumentOutOfRangeException($"{nameof(position)} cannot be less than zero");
            }

            // This check keeps Convert.ToInt32 from overflowing; 2147483648 is rejected here.
            if (position > int.MaxValue)
            {
                throw new ArgumentOutOfRangeException($"{nameof(position)} cannot be more than intmax");
            }

            Position = Convert.ToInt32(position.GetValueOrDefault());
        }

        SortPosition() { }

        public static SortPosition Zero => new(0);

        public static SortPosition One => new(1);

        public static SortPosition Two => new(2);

        public static SortPosition Three => new(3);

        public static SortPosition Four => new(4);

        public static SortPosition Five => new(5);

        [ProtoMember(1)]
        public int Position { get; private set; }

        public static bool operator >(SortPosition a, SortPosition b)
        {
            // Unlike Quantity, any null operand throws instead of ranking below the other.
            if (a != null && b != null)
            {
                return a.Position > b.Position;
            }
            throw new ArgumentException($"The parameter {nameof(a)} and {nameof(b)} cannot be null!");
        }

        public static bool operator <(SortPosition a, SortPosition b)
        {
            if (a != null && b != null)
            {
                return a.Position < b.Position;
            }

            throw new ArgumentException($"The parameter {nameof(a)} and {nameof(b)} cannot be null!");
        }

        public static bool operator >=(SortPosition a, SortPosition b)
        {
            if (a != null && b != null)
            {
                return a.Position >= b.Position;
            }

            throw new ArgumentException($"The parameter {nameof(a)} and {nameof(b)} cannot be null!");
        }

        public static bool operator <=(SortPosition a, SortPosition b)
        {
            if (a != null && b != null)
            {
                return a.Position <= b.Position;
            }

            throw new ArgumentException($"The parameter {nameof(a)} and {nameof(b)} cannot be null!");
        }

        public int CompareTo(object? obj)
        {
            if (obj == null)
            {
                // Any position sorts after null, following the IComparable convention.
                return 1;
            }

            if (obj is SortPosition otherSortPosition)
            {
                return this.Position.CompareTo(otherSortPosition.Position);
            }
            else
            {
                // Any other type, such as a Quantity or an int, throws instead of being compared.
                throw new ArgumentException("Object is not a SortPosition");
            }
        }

        public override SortPosition CopyOf()
        {
            return new SortPosition(Position);
        }

        public override string ToString()
        {
            return Position.ToString();
        }

        public override int GetHashCode()
        {
            int hash = 1254430789;
            // XOR with a fixed constant: Position 0 hashes to the constant itself, and each
            // position maps to a distinct hash.
            hash = Position ^ hash;

            return hash;
        }

        protected override IEnumerable<object> GetEqualityComponents()
        {
            yield return Position;
        }
    }
}
