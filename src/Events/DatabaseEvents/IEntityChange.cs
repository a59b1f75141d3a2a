/*
 * Pairs a changed entity with the ChangeType recorded for it.
 */
using Weltetor.Wildcat.Shared.Models;

namespace Weltetor.Wildcat.Shared.Events.DatabaseEvents;

public interface IEntityChange
{
    IEntity Entity { get; }
    ChangeType Type { get; }
}
