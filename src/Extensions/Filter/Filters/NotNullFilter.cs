/*
 * A filter with no operand that renders "column IS NOT NULL". It reports single-value but no value
 * use, returns null for value and type, and ignores SetValue and SetIgnoreCase.
 */
using Weltetor.Wildcat.Shared.Enums.Filters;
using System.Linq.Expressions;

namespace Weltetor.Wildcat.Shared.Extensions.Filter.Filters;

public class NotNullFilter : Shared.Extensions.Filter.Filter
{
    public NotNullFilter()
        : base(FilterTypes.NOTNULL)
    {

    }

    public override bool IsSingleValue
    {
        get { return true; }
    }

    public override bool UseValue
    {
        get { return false; }
    }

    public override object GetValue()
    {
        return null;
    }

    public override Type GetValueType()
    {
        return null;
    }

    /// <summary>
    /// propertyName is unused because no parameter is bound.
    /// </summary>
    public override string Query(string propertyName, string columnName)
    {
        return $"{columnName} IS NOT NULL";
    }

    public override void SetValue(object value) { }

    public override void SetIgnoreCase(bool ignoreCase) { }
}
