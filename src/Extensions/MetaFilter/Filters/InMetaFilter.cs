/*
 * Membership filter on a JSON property that collects distinct strings. It matches when the
 * property's text equals one of them, or when its JSONB value holds one of them as a top-level key
 * or array element. An empty list matches every row.
 */
using System.Text;
using Weltetor.Wildcat.Shared.Enums.Filters;

namespace Weltetor.Wildcat.Shared.Extensions.MetaFilter.Filters;

public class InMetaFilter : MetaFilter
{
    public InMetaFilter()
        : base(MetaFilterTypes.IN)
    {
        Values = new List<string>();
    }

    public List<string> Values { get; set; }

    public override bool IsSingleValue => false;
    public override bool UseValue => true;

    public override object GetValue()
    {
        return Values;
    }

    public override string Query(string propertyName, string columnName)
    {
        StringBuilder sb = new StringBuilder();

        sb.Append("(");
        sb.Append($"CARDINALITY(@{ParameterName(propertyName)}) = 0 OR ");
        
        AddTextCompare(sb, propertyName, columnName);
        
        sb.Append("OR ");
        
        AddJsonExistCompare(sb, propertyName, columnName);
        
        sb.Append(")");
        
        return sb.ToString();
    }

    public override void SetValue(string value)
    {
        // Exact, case-sensitive duplicates are skipped, so "a" added twice is stored once while
        // "A" is kept.
        if (Values.Any(i => i == value))
        {
            return;
        }

        Values.Add(value);
    }

    private void AddTextCompare(StringBuilder sb, string propertyName, string columnName)
    {
        AppendJsonProperty(sb, propertyName, columnName, LastOperatorTypes.Text);
        // The trailing space separates this fragment from the "OR " that Query appends next.
        sb.Append($" = ANY(@{ParameterName(propertyName)}) ");
    }

    private void AddJsonExistCompare(StringBuilder sb, string propertyName, string columnName)
    {
        AppendJsonProperty(sb, propertyName, columnName, LastOperatorTypes.JsonB);
        sb.Append($" ? ANY(@{ParameterName(propertyName)}) ");
    }
}
