/*
 * Text pattern filter on a JSON property for the HAS, BW and EW meta filter types. The property is
 * read in text form and compared case-insensitively with LIKE, and an empty value matches every
 * row. The meta filter type chooses where the wildcards sit around the parameter.
 */
using System.Text;
using Weltetor.Wildcat.Shared.Enums.Filters;

namespace Weltetor.Wildcat.Shared.Extensions.MetaFilter.Filters;

public class ContainsMetaFilter : MetaFilter
{
    public ContainsMetaFilter(MetaFilterTypes type) :
        base(type)
    {
        // Only the three pattern types are accepted, and any other type throws ArgumentException
        // at construction.
        if (type != MetaFilterTypes.HAS &&
            type != MetaFilterTypes.BW &&
            type != MetaFilterTypes.EW)
        {
            throw new ArgumentException($"Contains meta filter can only be used with following filter types: {MetaFilterTypes.BW}, {MetaFilterTypes.EW}, {MetaFilterTypes.HAS}");
        }
    }

    public string Value { get; set; }

    public override bool IsSingleValue => true;
    public override bool UseValue => true;

    public override object GetValue()
    {
        return Value;
    }

    public override string Query(string propertyName, string columnName)
    {
        StringBuilder sb = new StringBuilder();

        sb.Append("(");
        sb.Append($"@{ParameterName(propertyName)} = '' IS TRUE OR ");
        sb.Append("LOWER(");
        AppendJsonProperty(sb, propertyName, columnName, LastOperatorTypes.Text);
        sb.Append(") ");
        // With BW and value "ab" the pattern is @param || '%', so "Abc" matches once both sides
        // are lowered.
        sb.Append($"LIKE LOWER({GetFilterPattern(propertyName)})");
        sb.Append(")");

        return sb.ToString();
    }

    public override void SetValue(string value)
    {
        Value = value;
    }

    private string GetFilterPattern(string propertyName) =>
        Type switch
        {
            MetaFilterTypes.BW => $"@{ParameterName(propertyName)} || '%'",
            MetaFilterTypes.EW => $"'%' || @{ParameterName(propertyName)}",
            MetaFilterTypes.HAS => $"'%' || @{ParameterName(propertyName)} || '%'",
            _ => throw new NotSupportedException($"Filter type {Type} is not supported.")
        };
}
