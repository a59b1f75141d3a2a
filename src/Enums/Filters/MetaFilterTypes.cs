namespace Weltetor.Wildcat.Shared.Enums.Filters;

/// <summary>
/// Supported filtering types for a <see cref="Weltetor.Wildcat.Shared.Specifications.Filters.MetaFilter"/>
/// </summary>
public enum MetaFilterTypes
{
    /// <summary>
    /// Collection of entities has another metadata
    /// </summary>
    HAS,
    /// <summary>
    /// Entity has a set of metadata
    /// </summary>
    IN,
    /// <summary>
    /// Less than operator
    /// </summary>
    LT,
    /// <summary>
    /// Less than or equals operator
    /// </summary>
    LTE,
    /// <summary>
    /// More than operator
    /// </summary>
    GT,
    /// <summary>
    /// More than or equals operator
    /// </summary>
    GTE,
    /// <summary>
    /// AND sits at implicit position 6, matching the numbering of FilterTypes up to EW;
    /// MetaFilterTypes has no NOTIN member.
    /// </summary>
    AND,
    /// <summary>
    /// Is null operator, can also specify nested access
    /// </summary>
    NULL,
    /// <summary>
    /// Is not null operator, can also specify nested access
    /// </summary>
    NOTNULL,
    /// <summary>
    /// String begins with operator, can also specify nested access
    /// </summary>
    BW,
    /// <summary>
    /// String ends with operator, can also specify nested access
    /// </summary>
    EW
}
