/*
 * Range comparison (LT, LTE, GT, GTE) on a JSON property that compares numerically when it can and
 * as text otherwise. SetValue stores the value and records whether it parses as a number. Query
 * then writes that result into the SQL as TRUE or FALSE, so SetValue must run before Query for a
 * numeric comparison to be possible.
 */
using System.Globalization;
using System.Text;
using Weltetor.Wildcat.Shared.Enums.Filters;

namespace Weltetor.Wildcat.Shared.Extensions.MetaFilter.Filters;

public class GreaterOrLesserThanMetaFilter : MetaFilter
{
    /// <summary>
    /// False until SetValue runs.
    /// </summary>
    private bool _canBeCastedToNumber;

    public GreaterOrLesserThanMetaFilter(MetaFilterTypes type) :
        base(type)
    {
        if (type != MetaFilterTypes.LT &&
            type != MetaFilterTypes.LTE &&
            type != MetaFilterTypes.GT &&
            type != MetaFilterTypes.GTE)
        {
            throw new ArgumentException($"Greater or lesser than meta filter can only be used with following filter types: {MetaFilterTypes.LT}, {MetaFilterTypes.LTE}, {MetaFilterTypes.GT}, {MetaFilterTypes.GTE}");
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
        
        sb.Append("CASE WHEN jsonb_typeof(");
        AppendJsonProperty(sb, propertyName, columnName, LastOperatorTypes.JsonB);
        // The numeric branch runs only when the stored JSON value is a number and the filter value
        // parsed as one. For stored 10 and value "9", GT is true numerically, while as text '10' >
        // '9' is false.
        sb.Append($") = 'number' AND {(_canBeCastedToNumber ? "TRUE" : "FALSE")} THEN ");
        AddNumberCase(sb, propertyName, columnName);
        sb.Append(" ELSE ");
        AddTextCase(sb, propertyName, columnName);
        sb.Append(" END");
        
        sb.Append(")");

        return sb.ToString();
    }

    public override void SetValue(string value)
    {
        this.Value = value;
        // Parsed with the invariant culture and no group separators, so only text the numeric cast
        // accepts compares as a number and anything else falls back to text.
        _canBeCastedToNumber = double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var _);
    }

    private void AddNumberCase(StringBuilder sb, string propertyName, string columnName)
    {
        sb.Append("CAST(");
        AppendJsonProperty(sb, propertyName, columnName, LastOperatorTypes.Text);
        sb.Append(" AS numeric)");
        sb.Append($" {GetFilterOperator()} CAST(@{ParameterName(propertyName)} AS numeric)");
    }

    private void AddTextCase(StringBuilder sb, string propertyName, string columnName)
    {
        AppendJsonProperty(sb, propertyName, columnName, LastOperatorTypes.Text);
        sb.Append($" {GetFilterOperator()} @{ParameterName(propertyName)}");
    }

    /// <summary>
    /// Maps each of the four types the constructor admits to its SQL operator.
    /// </summary>
    private string GetFilterOperator() =>
        Type switch
        {
            MetaFilterTypes.LT => "<",
            MetaFilterTypes.LTE => "<=",
            MetaFilterTypes.GT => ">",
            MetaFilterTypes.GTE => ">=",
            _ => throw new NotSupportedException($"Filter type {Type} is not supported.")
        };
}
