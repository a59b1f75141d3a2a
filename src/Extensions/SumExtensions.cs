/*
 * Sums Quantity values with their + operator. The plain overload throws on an empty sequence,
 * because Aggregate without a seed needs at least one element. The selector overload returns
 * Quantity.Zero for empty input.
 */
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.Extensions;

public static class SumExtensions
{
    public static Quantity Sum(this IEnumerable<Quantity> source)
    {
        return source.Aggregate((x, y) => x + y);
    }

    public static Quantity Sum<T>(this IEnumerable<T> source, Func<T, Quantity> selector)
    {
        return !source.Any()
            ? Quantity.Zero
            : source.Select(selector).Aggregate((x, y) => x + y);
    }
}
