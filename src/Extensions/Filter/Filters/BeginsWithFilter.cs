/*
 * Prefix match on a column. String-valued filters render a case-insensitive LIKE that matches
 * every row when the value is empty, and other types fall back to plain equality.
 */
using Weltetor.Wildcat.Shared.Enums.Filters;
using System.Text;

namespace Weltetor.Wildcat.Shared.Extensions.Filter.Filters;

public class BeginsWithFilter<T> : Filter
{
    public BeginsWithFilter()
        : base(FilterTypes.BW)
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
        // IsAssignableFrom(typeof(string)) holds for T of string or object. Backslash is the
        // declared LIKE escape, so % and _ in the value act as wildcards unless preceded by a
        // backslash.
        if (GetValueType().IsAssignableFrom(typeof(string)))
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("(")
                .AppendLine($"    @{ParameterName(propertyName)} = '' IS TRUE OR ")
                .AppendLine($"    LOWER({columnName}) LIKE LOWER(@{ParameterName(propertyName)} || '%') ESCAPE '\\'")
                .Append(")");
            return sb.ToString();
        }
        else
        {
            return $"{columnName} = @{ParameterName(propertyName)}";   
        }
    }

    public override void SetValue(object value)
    {
        // A value of another type is ignored and leaves Value unchanged.
        if (typeof(T) == value.GetType() || typeof(T).IsAssignableFrom(value.GetType()))
        {
            Value = (T)value;
        }
    }

    /// <summary>
    /// There is nothing to do here, because the query already lowers both sides.
    /// </summary>
    public override void SetIgnoreCase(bool ignoreCase)
    {
    }
}
