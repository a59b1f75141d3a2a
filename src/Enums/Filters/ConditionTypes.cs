namespace Weltetor.Wildcat.Shared.Enums.Filters;

/// <summary>
/// Supported condition types for a <see cref="Weltetor.Wildcat.Shared.Specifications.Filters.Filter"/> group <see cref="Weltetor.Wildcat.Shared.Specifications.Filters.Filter.Or"/>
/// </summary>
public enum ConditionTypes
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
