/*
 * Result of a database event handler; the parameterless constructor leaves
 * RequiresUnitOfWorkSaveChanges false, so no further save is requested.
 */
namespace Weltetor.Wildcat.Shared.Events.DatabaseEvents;

public class EventResult
{
    public EventResult(bool requiresUnitOfWorkSaveChanges)
    {
        RequiresUnitOfWorkSaveChanges = requiresUnitOfWorkSaveChanges;
    }

    public EventResult()
    {
    }

    public bool RequiresUnitOfWorkSaveChanges { get; }
}
