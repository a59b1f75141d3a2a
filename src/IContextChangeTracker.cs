/*
 * Change-tracking operations on entities: add, remove, update, track, and an asynchronous reload.
 */
namespace Weltetor.Wildcat.Shared;

public interface IContextChangeTracker
{
    void Add(object entity);
    void Remove(object entity);
    void Update(object entity);
    Task ReloadAsync(object entity, CancellationToken cancellationToken);
    void Track(object entity);
}
