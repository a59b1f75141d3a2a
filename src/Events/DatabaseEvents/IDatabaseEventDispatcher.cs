/*
 * Disposable dispatcher that receives the same read-only entity-change collection for its before
 * and after steps, with commit as a separate call taking only a cancellation token.
 */
namespace Weltetor.Wildcat.Shared.Events.DatabaseEvents;

public interface IDatabaseEventDispatcher : IDisposable
{
    Task DispatchBeforeChangesAsync(IReadOnlyCollection<IEntityChange> affectedEntities, CancellationToken cancellationToken);
    Task DispatchAfterChangesAsync(IReadOnlyCollection<IEntityChange> affectedEntities, CancellationToken cancellationToken);
    Task CommitChangesAsync(CancellationToken cancellationToken);
}
