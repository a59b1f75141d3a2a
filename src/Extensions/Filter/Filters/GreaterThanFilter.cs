/*
 * Strict greater-than comparison of a column against one value, rendered as a parenthesised SQL
 * condition.
 */
using Weltetor.Wildcat.Shared.Enums.Filters;

namespace Weltetor.Wildcat.Shared.Extensions.Filter.Filters;

public class GreaterThanFilter<T> : Filter
{
    public GreaterThanFilter()
        : base(FilterTypes.GT)
    {
    }

    public T Value { get; set; }

    public override bool IsSingleValue => true;
    public override bool UseValue => true;

    public override object GetValue()
    {
        return Value;
    }
    
    public override Type GetValueType()
    {
        return typeof(T);
    }

    public override string Query(string propertyName, string columnName)
    {
        return $"({columnName} > @{ParameterName(propertyName)})";
    }

    public override void SetValue(object value)
    {
        // A value whose type is not assignable to T is dropped silently, leaving Value at its
        // default.
        if (typeof(T) == value.GetType() || typeof(T).IsAssignableFrom(value.GetType()))
        {
            Value = (T)value;
        }
    }

    public override void SetIgnoreCase(bool ignoreCase)
    {
        // Only IN and NOTIN get SetIgnoreCase from PropertyFilter, so only direct callers reach
        // this throw.
        throw new NotSupportedException("IgnoreCase is not supported for GreaterThanFilter.");
    }
}
