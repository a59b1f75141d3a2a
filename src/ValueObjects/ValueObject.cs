/*
 * Base for value objects. Equality and hashing come from the ordered components each subclass
 * yields, and CopyOf is offered both typed and through IValueObject.
 */
namespace Weltetor.Wildcat.Shared.ValueObjects;

public abstract class ValueObject<T> : IValueObject where T : ValueObject<T>
{
    public abstract T CopyOf();

    protected abstract IEnumerable<object> GetEqualityComponents();

    public static bool operator !=(ValueObject<T> a, ValueObject<T> b)
    {
        return !(a == b);
    }

    public static bool operator ==(ValueObject<T> a, ValueObject<T> b)
    {
        if (a is null && b is null) return true;

        if (a is null || b is null) return false;

        return a.Equals(b);
    }

    object IValueObject.CopyOf() => CopyOf();

    public override bool Equals(object obj)
    {
        // Anything that is not a T, null included, is unequal.
        if (!(obj is T other)) return false;

        return EqualsCore(other);
    }

    public override int GetHashCode()
    {
        return GetEqualityComponents()
            .Aggregate(1, (current, obj) =>
            {
                unchecked
                {
                    // Starts at 1 and folds in each component as hash * 23 plus its hash, with
                    // null counting as 0. The unchecked block lets the product wrap on overflow
                    // instead of throwing.
                    return current * 23 + (obj?.GetHashCode() ?? 0);
                }
            });
    }

    protected virtual bool EqualsCore(T other)
    {
        return GetEqualityComponents().SequenceEqual(other.GetEqualityComponents());
    }
}
