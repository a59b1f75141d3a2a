namespace Weltetor.Wildcat.Shared.Enums.Filters;

/// <summary>
/// Supported filtering types for a <see cref="Weltetor.Wildcat.Shared.Specifications.Filters.Filter"/>
/// </summary>
public enum FilterTypes
{
    /// <summary>
    /// Multi-value "field value in {set}" check. Both primitive value types and nested entity wrappers are supported:
    /// <list type="bullet">
    ///   <item><description><c>Product.Categories HAS [c1, c2]</c> — matches products containing at least one of the supplied categories (collection-vs-set containment).</description></item>
    ///   <item><description><c>Account IN Order.MenuTrees</c> — matches accounts whose MenuTrees reference intersects the order's MenuTrees set (entity-vs-collection membership).</description></item>
    /// </list>
    /// For primitive predicates the spec builder emits SQL <c>IN (...)</c> / MongoDB <c>$in</c>.
    /// For nested entity predicates (the simple <c>prop.Id == idField</c> shape) the spec builder
    /// auto-translates to an EXISTS subquery (EF Core SQL) or a <c>Where(...).Any()</c> enumerable check
    /// (EF Core InMemory + non-EF repositories). The canonical app-level predicate lives alongside
    /// the filter as a .NET expression on <see cref="Weltetor.Wildcat.Shared.Specifications.Filters.Filter.Data"/>
    /// so non-EF providers can compile it directly if they prefer.
    /// </summary>
    HAS,
    /// <summary>
    /// Multi-value "set IN field" check. Both primitive value types and nested entity wrappers are
    /// supported (mirroring <see cref="HAS"/>); for nested entity values use ordinary access paths
    /// ("Order.MenuTrees") — the collection-field nested-access syntax ("Order[MenuTree]") is no
    /// longer recognized.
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
    /// AND carries no doc comment; as a filter type it sits between the comparison and null
    /// operators and keeps its implicit position of 6.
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
    EW,
    /// <summary> Same shape as <see cref="IN"/> but inverts the membership. Predicate records as <c>NOT IN (...)</c> (EF Core SQL <c>!IN</c> /
    ///           MongoDB <c>$nin</c> / drift <c>!In(...)</c>) for primitive collections, or as a <c>Where(...).Any() == false</c>
    ///           enumerable check for nested entity collections. Inverse of <see cref="IN"/>. </summary>
    NOTIN
}
