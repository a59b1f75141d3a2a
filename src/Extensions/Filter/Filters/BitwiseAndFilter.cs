/*
 * Bit-flag filter: a row matches when every bit set in the value is also set in the column.
 */
using Weltetor.Wildcat.Shared.Enums.Filters;

namespace Weltetor.Wildcat.Shared.Extensions.Filter.Filters;

public class BitwiseAndFilter<T> : Filter
{
    public BitwiseAndFilter()
        : base(FilterTypes.AND)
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
        // With value 6 (binary 110), a column of 7 matches because 7 & 6 = 6, while a column of 5
        // does not because 5 & 6 = 4.
        return $"cast({columnName} as int) & @{ParameterName(propertyName)} = @{ParameterName(propertyName)}";
    }

    public override void SetValue(object value)
    {
        if (typeof(T) == value.GetType() || typeof(T).IsAssignableFrom(value.GetType()))
        {
            Value = (T)value;
        }
    }

    public override void SetIgnoreCase(bool ignoreCase)
    {
        // PropertyFilter calls SetIgnoreCase only for IN and NOTIN, so it never reaches this
        // throw.
        throw new NotSupportedException("IgnoreCase is not supported for BitwiseAndFilter.");
    }
}
