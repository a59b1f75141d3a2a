namespace Weltetor.Wildcat.Shared.Enums.Filters;

/// <summary>
/// Supported condition types for a <see cref="Weltetor.Wildcat.Shared.Specifications.Filters.MetaFilter"/> group <see cref="Weltetor.Wildcat.Shared.Specifications.Filters.MetaFilter.Or"/>
/// </summary>
public enum MetaConditionTypes
{
    /// <summary>
    /// Group with conditions multiplied with AND
    /// </summary>
    AND,
    /// <summary>
    /// Group with conditions multiplied with OR
    /// </summary>
    OR
}
