/*
 * Matches rows where the Exist form of the JSON property holds and its text form is NULL; the
 * filter takes no value.
 */
using System.Text;
using Weltetor.Wildcat.Shared.Enums.Filters;

namespace Weltetor.Wildcat.Shared.Extensions.MetaFilter.Filters;

public class NullMetaFilter : MetaFilter
{
    public NullMetaFilter()
        : base(MetaFilterTypes.NULL)
    {
    }

    public override bool IsSingleValue => true;
    /// <summary>
    /// False because no parameter is bound: GetValue returns null and SetValue ignores its input.
    /// </summary>
    public override bool UseValue => false;

    public override object GetValue()
    {
        return null;
    }

    public override string Query(string propertyName, string columnName)
    {
        StringBuilder sb = new StringBuilder();

        sb.Append("(");
        AppendJsonProperty(sb, propertyName, columnName, LastOperatorTypes.Exist);
        sb.Append(" AND ");
        AppendJsonProperty(sb, propertyName, columnName, LastOperatorTypes.Text);
        sb.Append(" IS NULL");
        sb.Append(")");

        return sb.ToString();
    }

    public override void SetValue(string value)
    {
    }
}
