/*
 * Failbox repository that adds these queries: the next failures to retry, capped by take, the time
 * until the next one, a long count and all records.
 */
using Weltetor.Wildcat.Shared.Models;

namespace Weltetor.Wildcat.Shared.MessageQueue.Failboxes.Database;

public interface IFailboxRepository : IRepository<Failbox>
{
    Task<IReadOnlyCollection<Failbox>> GetNextRetryFailuresAsync(int take, CancellationToken cancellationToken);

    Task<TimeSpan> GetTimeUntilNextAsync(CancellationToken cancellationToken);

    Task<long> GetLongCountAsync(CancellationToken cancellationToken);
    Task<IReadOnlyCollection<Failbox>> GetAllAsync(CancellationToken cancellationToken);
}
