/*
 * Entity change kinds; the default zero is Unchanged, then Insert, Update, Delete.
 */
namespace Weltetor.Wildcat.Shared.Events.DatabaseEvents;

public enum ChangeType
{
    Unchanged,
    Insert,
    Update,
    Delete
}
