/*
 * Gives Quantity an Abs method that wraps the absolute value of its Value in a new Quantity.
 */
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.Extensions;

public static class QuantityExtensions
{
    public static Quantity Abs(this Quantity quantity)
    {
        return new Quantity(Math.Abs(quantity.Value));
    }
}
