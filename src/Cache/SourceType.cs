/*
 * Values start at 1, so 0 has no name; Display comes from the shared Attributes namespace.
 */
using Weltetor.Wildcat.Shared.Attributes;

namespace Weltetor.Wildcat.Shared.Cache;

public enum SourceType
{
    [Display(Name = "Database")]
    Database = 1,
    [Display(Name = "Cache")]
    Cache = 2,
    [Display(Name = "ChangeTracker")]
    ChangeTracker = 3
}
