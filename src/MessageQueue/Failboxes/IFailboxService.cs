/*
 * Failbox service that records an exception with its envelope and returns a bool. It also fetches
 * the failures to retry, removes one failbox, commits through a separate call, and reports the
 * time until the next failure and a long count.
 */
using Weltetor.Wildcat.Shared.MessageQueue.Failboxes.Database;

namespace Weltetor.Wildcat.Shared.MessageQueue.Failboxes;

public interface IFailboxService
{
    Task<bool> AddAsync(Exception ex, IEnvelope envelope, CancellationToken cancellationToken);
    Task<IReadOnlyCollection<Failbox>> GetNextRetryFailuresAsync(CancellationToken cancellationToken);
    Task RemoveFailboxAsync(Failbox failbox, CancellationToken cancellationToken);
    Task CommitAsync(CancellationToken cancellationToken);
    Task<TimeSpan> GetTimeUntilNextAsync(CancellationToken cancellationToken);
    Task<long> GetFailboxCountAsync(CancellationToken cancellationToken);
}
