/*
 * Parses filter strings of the form "type:value" or "type:value:or" for one property into Filter
 * instances. Create passes each string to AddFilter with its position as the index. AddFilter
 * converts the value through the column's ColumnDetails, then either reuses an existing
 * multi-value filter or appends a new one.
 */
using Weltetor.Wildcat.Shared.Enums.Filters;

namespace Weltetor.Wildcat.Shared.Extensions.Filter;

public class PropertyFilter
{
    public PropertyFilter(string property)
    {
        Property = property;
        Filters = new List<Filter>();
    }

    public string Property { get; set; }

    public List<Filter> Filters { get; set; }

    public static PropertyFilter Create(string property, string[] values, ColumnDetails column)
    {
        PropertyFilter propertyFilter = new PropertyFilter(property);

        for (int i = 0; i < values.Length; i++)
        {
            propertyFilter.AddFilter(values[i], column, i);
        }

        return propertyFilter;
    }

    public void AddFilter(string value, ColumnDetails column, int index)
    {
        if (value == null)
        {
            return;
        }

        // The split stops after the first colon, so "in:1,2:or" gives ["in", "1,2:or"].
        string[] tokens = value.Split(":", 2, StringSplitOptions.None);
        if (tokens.Length < 1)
        {
            return;
        }

        if (!Enum.TryParse(tokens[0], true, out FilterTypes filterType))
        {
            return;
        }

        ConditionTypes conditionType = ConditionTypes.AND;
        if (tokens.Length > 1)
        {
            // OR comes only from ":or" inside the value part, as in "gt:5:or"; anything else,
            // ":and" included, stays AND.
            bool isOr = tokens[1].ToLower().Contains(":or");
            if (isOr)
            {
                conditionType = ConditionTypes.OR;
            }
        }

        bool foundFilter = false;
        // A filter of the same type is reused only when it takes many values, and it keeps the
        // index and condition type of the value that created it.
        Filter currentFilter = this.Filters.FirstOrDefault(ft => ft.Type == filterType);
        if (currentFilter == null || currentFilter.IsSingleValue)
        {
            currentFilter = Filter.Create(filterType, conditionType, column, index);
            foundFilter = true;
        }

        if (currentFilter == null)
        {
            return;
        }
        
        switch (filterType)
        {
            case FilterTypes.GT:
            case FilterTypes.GTE:
            case FilterTypes.LT:
            case FilterTypes.LTE:
            case FilterTypes.HAS:
            case FilterTypes.BW:
            case FilterTypes.EW:
            case FilterTypes.IN:
            case FilterTypes.NOTIN:
            case FilterTypes.AND:
                // The markers are removed case-insensitively, so "bw:abc:OR" searches for "abc".
                string data = string.Empty;
                if (tokens.Length > 1)
                {
                    data = tokens[1].Replace(":or", string.Empty, StringComparison.OrdinalIgnoreCase).Replace(":and", string.Empty, StringComparison.OrdinalIgnoreCase);
                }
                
                object colValue = column.ConvertToColumnType(filterType, data);
                // A value that does not convert drops the whole entry, and a newly created filter
                // is then never added.
                if (colValue == null)
                {
                    return;
                }
                
                currentFilter.SetValue(colValue);
                break;
            
        }

        switch (filterType)
        {
            case FilterTypes.IN:
            case FilterTypes.NOTIN:
                // For a non-string IN filter, a column with IgnoreCase set makes this throw
                // NotSupportedException.
                currentFilter.SetIgnoreCase(column.IgnoreCase);
                break;
        }

        if (foundFilter)
        {
            this.Filters.Add(currentFilter);   
        }
    }
}
