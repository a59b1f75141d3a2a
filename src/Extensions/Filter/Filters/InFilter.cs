/*
 * Membership filter that collects any number of values in Values and matches when the column
 * equals one of them, optionally ignoring case for strings.
 */
using Weltetor.Wildcat.Shared.Enums.Filters;

namespace Weltetor.Wildcat.Shared.Extensions.Filter.Filters;

public class InFilter<T> : Filter
{
    public InFilter()
        : base(FilterTypes.IN)
    {
        Values = new List<T>();
    }

    public List<T> Values { get; set; }

    public bool IgnoreCase { get; set; }

    /// <summary>
    /// This is false, so PropertyFilter keeps adding to this instance when several IN values arrive
    /// for one property.
    /// </summary>
    public override bool IsSingleValue => false;

    public override bool UseValue => true;

    public override object GetValue()
    {
        return Values;
    }
    public override Type GetValueType()
    {
        return typeof(T);
    }
    
    public override string Query(string propertyName, string columnName)
    {
        // An empty array matches every row. With IgnoreCase, both the column and each array
        // element are lowered before comparing.
        if (IgnoreCase)
        {
            return $"((CARDINALITY(@{ParameterName(propertyName)}) = 0) OR LOWER({columnName}) = ANY (SELECT LOWER(val) FROM unnest(@{ParameterName(propertyName)}) AS val))";
        }

        return $"((CARDINALITY(@{ParameterName(propertyName)}) = 0) OR {columnName} = ANY(@{ParameterName(propertyName)}))";
    }

    public override void SetValue(object value)
    {
        if (typeof(T) == value.GetType() || typeof(T).IsAssignableFrom(value.GetType()))
        {
            Values.Add((T)value);
            return;
        }
        
        // A List<object>, as ConvertListData returns, is unpacked and each element is cast to T,
        // so enum ints land in InFilter<int> or InFilter<int?>.
        if (typeof(List<object>) == value.GetType())
        {
            if (value is System.Collections.IList valuesReceived)
            {
                foreach (object val in valuesReceived)
                {
                    Values.Add((T)val);
                }
            }
        }
    }

    public override void SetIgnoreCase(bool ignoreCase)
    {
        // Setting true for a non-string T throws, while false is always accepted.
        if (ignoreCase && typeof(T) != typeof(string))
        {
            throw new NotSupportedException("IgnoreCase is only supported for string types.");
        }
        
        IgnoreCase = ignoreCase;
    }
}
