/*
 * Hook that receives the affected entity changes and returns an EventResult asynchronously.
 */
namespace Weltetor.Wildcat.Shared.Events.DatabaseEvents;

public interface IBeforeSaveChangesEvent
{
    Task<EventResult> HandleAsync(IReadOnlyCollection<IEntityChange> affectedEntities, CancellationToken cancellationToken);
}
