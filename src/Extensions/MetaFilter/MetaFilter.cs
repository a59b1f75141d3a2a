/*
 * Defines the abstract base for filters on a JSON property stored in a column. Create picks a
 * concrete filter class from the filter type and stamps it with a condition type and an index.
 * Subclasses supply the SQL fragment through Query and handle values through SetValue and
 * GetValue. AppendJsonProperty is a shared helper that turns a dotted property path into a chain
 * of JSON operators. ParameterName combines the property name, the lowercased filter type and
 * Index, so two filters of the same type on one property need different indexes to get different
 * parameter names.
 */
using System.Text;
using Weltetor.Wildcat.Shared.Enums.Filters;
using Weltetor.Wildcat.Shared.Extensions.MetaFilter.Filters;

namespace Weltetor.Wildcat.Shared.Extensions.MetaFilter;

public abstract class MetaFilter
{
    /// <summary>
    /// Chooses how the last path segment is joined: -&gt; keeps it as jsonb, -&gt;&gt; yields text,
    /// and ? tests that the key exists.
    /// </summary>
    protected enum LastOperatorTypes
    {
        JsonB,
        Text,
        Exist
    }

    protected MetaFilter(MetaFilterTypes type)
    {
        Type = type;
    }

    public MetaFilterTypes Type { get; }
    public MetaConditionTypes ConditionType { get; private set; }
    public int Index { get; private set; }

    public abstract bool IsSingleValue { get; }
    public abstract bool UseValue { get; }

    /// <summary>
    /// Returns null for any filter type without a case here, such as AND, so callers must check the
    /// result.
    /// </summary>
    public static MetaFilter? Create(MetaFilterTypes type, MetaConditionTypes conditionType, int index)
    {
        MetaFilter? ft = null;
        switch (type)
        {
            case MetaFilterTypes.HAS:
            case MetaFilterTypes.BW:
            case MetaFilterTypes.EW:
                ft = new ContainsMetaFilter(type);
                break;
            case MetaFilterTypes.IN:
                ft = new InMetaFilter();
                break;
            case MetaFilterTypes.LT:
            case MetaFilterTypes.LTE:
            case MetaFilterTypes.GT:
            case MetaFilterTypes.GTE:
                ft = new GreaterOrLesserThanMetaFilter(type);
                break;
            case MetaFilterTypes.NULL:
                ft = new NullMetaFilter();
                break;
            case MetaFilterTypes.NOTNULL:
                ft = new NotNullMetaFilter();
                break;
        }

        if (ft == null)
            return null;

        ft.Index = index;
        ft.ConditionType = conditionType;

        return ft;
    }

    public string ParameterName(string propertyName)
    {
        // Example: property "price", type GTE and Index 2 give "price_gte_2".
        return $"{propertyName}_{Type.ToString().ToLower()}_{Index}";
    }

    public MetaFilter SetIndex(int index)
    {
        Index = index;
        return this;
    }

    public abstract string Query(string propertyName, string columnName);

    public abstract void SetValue(string value);

    public abstract object? GetValue();

    protected virtual void AppendJsonProperty(StringBuilder sb, string propertyName, string columnName, LastOperatorTypes lastOperatorType)
    {
        sb.Append($"{columnName} ");
        
        // For "a.b.c" on column meta with Text this builds meta -> 'a' -> 'b' ->> 'c'; a path with
        // no dots gets only the last-segment operator.
        var splitProperty = propertyName.Split(".");
        for (var i = 0; i < splitProperty.Length; i++)
        {
            // Single quotes are doubled so that each key stays inside one SQL string literal.
            var key = splitProperty[i].Replace("'", "''");
            if (i != splitProperty.Length - 1)
            {
                sb.Append($"-> '{key}' ");
            }
            else
            {
                switch (lastOperatorType)
                {
                    case LastOperatorTypes.JsonB:
                        sb.Append($"-> '{key}'");
                        break;
                    case LastOperatorTypes.Text:
                        sb.Append($"->> '{key}'");
                        break;
                    case LastOperatorTypes.Exist:
                        sb.Append($"? '{key}'");
                        break;
                    default:
                        continue;
                }
            }
        }
    }
}
