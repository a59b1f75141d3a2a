/*
 * Describes one filterable column by its CLR type, name, case handling and a NotNull flag.
 * Subclasses decide how filter text becomes a value of that type and which types count as a match.
 */
using System;
using Weltetor.Wildcat.Shared.Enums.Filters;

namespace Weltetor.Wildcat.Shared.Extensions.Filter;

public abstract class ColumnDetails
{
    public abstract object ConvertToColumnType(FilterTypes filterType, string data);

    public abstract bool IsCorrectType(Type type);

    public ColumnDetails(Type type, string columnName, bool ignoreCase)
    {
        Type = type;
        ColumnName = columnName;
        IgnoreCase = ignoreCase;
    }

    public string ColumnName { get; set; }

    public Type Type { get; set; }

    public bool IgnoreCase { get; set; }

    public bool NotNull { get; set; }
}
