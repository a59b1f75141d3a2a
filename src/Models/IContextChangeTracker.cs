/*
 * Marks entities to add, remove, update or track in a change context, and reloads one
 * asynchronously.
 */
using System.Threading;
using System.Threading.Tasks;
using Weltetor.Wildcat.Shared.Events.DatabaseEvents;

namespace Weltetor.Wildcat.Shared.Models;

public interface IContextChangeTracker
{
	void Add(object entity);
	void Remove(object entity);
	void Update(object entity);
	Task ReloadAsync(object entity, CancellationToken cancellationToken);
	void Track(object entity);
}
