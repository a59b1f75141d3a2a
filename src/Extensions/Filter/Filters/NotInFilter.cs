/*
 * Builds a PostgreSQL "not in list" predicate, with all values bound as one array parameter named
 * by ParameterName. SetValue adds values to Values, and GetValue returns that list. Query picks
 * one of four templates, depending on whether case is ignored and whether T is a Nullable value
 * type.
 */
using Weltetor.Wildcat.Shared.Enums.Filters;

using System.Linq.Expressions;

namespace Weltetor.Wildcat.Shared.Extensions.Filter.Filters;

public class NotInFilter<T> : Shared.Extensions.Filter.Filter
{
    public NotInFilter()
        : base(FilterTypes.NOTIN)
    {
        Values = new List<T>();
        // Nullable.GetUnderlyingType is non-null only for Nullable<T>, so string and other
        // reference types count as non-nullable and get no IS NULL branch.
        _isNullableType = Nullable.GetUnderlyingType(typeof(T)) != null;
    }

    private readonly bool _isNullableType;

    public List<T> Values { get; set; }

    public bool IgnoreCase { get; set; }

    public override bool IsSingleValue
    {
        get { return false; }
    }

    public override bool UseValue
    {
        get { return true; }
    }

    public override object GetValue()
    {
        return Values;
    }

    public override Type GetValueType()
    {
        return typeof(T);
    }

    /// <summary>
    /// An empty array makes CARDINALITY zero, so every row matches. NULL columns are listed
    /// explicitly because NOT (NULL = ANY(...)) yields NULL, which would drop those rows.
    /// </summary>
    public override string Query(string propertyName, string columnName)
    {

        if (IgnoreCase && _isNullableType)
        {
            return $"((CARDINALITY(@{ParameterName(propertyName)}) = 0) OR {columnName} IS NULL OR NOT (LOWER({columnName}) = ANY(SELECT LOWER(val) FROM unnest(@{ParameterName(propertyName)}) AS val)))";
        }
        // Lowers both the column and each unnested array element, so 'ABC' excludes a row holding
        // 'abc'.
        if (IgnoreCase)
        {
            return $"((CARDINALITY(@{ParameterName(propertyName)}) = 0) OR NOT (LOWER({columnName}) = ANY(SELECT LOWER(val) FROM unnest(@{ParameterName(propertyName)}) AS val)))";
        }
        if (_isNullableType)
        {
            return $"((CARDINALITY(@{ParameterName(propertyName)}) = 0) OR {columnName} IS NULL OR NOT ({columnName} = ANY(@{ParameterName(propertyName)})))";
        }
        return $"((CARDINALITY(@{ParameterName(propertyName)}) = 0) OR NOT ({columnName} = ANY(@{ParameterName(propertyName)})))";
    }

    /// <summary>
    /// Calls accumulate, and duplicates are kept. A null value throws at GetType.
    /// </summary>
    public override void SetValue(object value)
    {
        if (typeof(T) == value.GetType() || typeof(T).IsAssignableFrom(value.GetType()))
        {
            Values.Add((T)value);
            return;
        }

        // Only an exact List<object> is unpacked, and other types are ignored. Each item is cast
        // to T, so a mismatched item throws InvalidCastException.
        if (typeof(List<object>) == value.GetType())
        {
            var items = value as System.Collections.IList;
            if (items != null)
            {
                foreach (var item in items)
                {
                    Values.Add((T)item);
                }
            }
        }
    }

    public override void SetIgnoreCase(bool ignoreCase)
    {
        // This checks the incoming flag, so turning it on for a non-string type is refused at
        // once.
        if (ignoreCase && typeof(T) != typeof(string))
        {
            throw new NotSupportedException("IgnoreCase is not supported for NotInFilter with non-string types.");
        }

        IgnoreCase = ignoreCase;
    }
}
