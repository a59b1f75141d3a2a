/*
 * Applies a message queue envelope as an upsert and returns a read-only collection of aggregate
 * roots.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Weltetor.Wildcat.Shared.MessageQueue;

namespace Weltetor.Wildcat.Shared.Models;

public interface IUpsertRepository
{
	Task<IReadOnlyCollection<IAggregateRoot>> Upsert(IEnvelope envelope, CancellationToken cancellationToken);
}
