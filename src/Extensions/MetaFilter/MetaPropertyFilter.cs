/*
 * Parses query values of the form type, type:value or type:value:or into MetaFilter objects
 * grouped under one property. Create feeds each value, with its array position as index, into
 * AddFilter. AddFilter parses the type case-insensitively and decides between AND and OR. It then
 * reuses an existing filter of that type unless that filter reports IsSingleValue, otherwise
 * creating a new one, and passes the value text on through SetValue.
 */
using Weltetor.Wildcat.Shared.Enums.Filters;

namespace Weltetor.Wildcat.Shared.Extensions.MetaFilter;

public class MetaPropertyFilter
{
    public MetaPropertyFilter(string property)
    {
        Property = property;
        MetaFilters = new List<MetaFilter>();
    }

    public string Property { get; set; }

    public List<MetaFilter> MetaFilters { get; set; }

    public static MetaPropertyFilter Create(string property, string[] values)
    {
        var rf = new MetaPropertyFilter(property);

        for (var i = 0; i < values.Length; ++i)
            rf.AddFilter(values[i], i);

        return rf;
    }

    public void AddFilter(string value, int index)
    {
        if (value == null)
            return;

        // The split is limited to two parts so that later colons stay in the remainder: "lt:5:or"
        // gives ["lt", "5:or"].
        var splittedValue = value.Split(":", 2);
        if (splittedValue.Length == 0)
            return;

        // Unknown type names are dropped without error.
        if (!Enum.TryParse(splittedValue[0], true, out MetaFilterTypes type))
            return;

        var conditionType = MetaConditionTypes.AND;
        // OR applies when the remainder is "or" (a filter without a value, such as "null:or") or
        // ends in ":or" (such as "lt:5:or"); otherwise the condition is AND.
        if (splittedValue.Length > 1 && (splittedValue[1].Equals("or", StringComparison.OrdinalIgnoreCase) || splittedValue[1].EndsWith(":or", StringComparison.OrdinalIgnoreCase)))
            conditionType = MetaConditionTypes.OR;

        var filter = MetaFilters.FirstOrDefault(ft => ft.Type == type);
        // A reused multi-value filter keeps the condition type and index it was created with; the
        // ones parsed here are then ignored.
        if (filter == null || filter is { IsSingleValue: true })
        {
            filter = MetaFilter.Create(type, conditionType, index);
            if (filter != null) MetaFilters.Add(filter);
        }

        if (filter == null)
            return;

        string? finalValue = null;
        // Removes :or and :and wherever they appear, so "5:or" becomes "5". For "null:or" the
        // remainder "or" stays, but NULL and NOTNULL never use a value.
        if (splittedValue.Length > 1)
            finalValue = splittedValue[1].Replace(":or", string.Empty).Replace(":and", string.Empty);

        switch (type)
        {
            default:
                return;
            case MetaFilterTypes.HAS:
            case MetaFilterTypes.LT:
            case MetaFilterTypes.LTE:
            case MetaFilterTypes.GT:
            case MetaFilterTypes.GTE:
            case MetaFilterTypes.AND:
            case MetaFilterTypes.BW:
            case MetaFilterTypes.EW:
                // finalValue is null when nothing follows the type, as in "lt", and that null is
                // passed on to SetValue.
                filter.SetValue(finalValue!);
                return;
            case MetaFilterTypes.IN:
                // IN values are comma separated: "in:1,2,3" calls SetValue three times on the same
                // filter, and an IN without a value sets nothing.
                foreach (var s in finalValue?.Split(",") ?? Array.Empty<string>())
                    filter.SetValue(s);

                return;
            case MetaFilterTypes.NULL:
            case MetaFilterTypes.NOTNULL:
                return;
        }
    }
}
