/*
 * A job exposes its JobId, and ExecuteAsync additionally receives a jobId and a cancellation
 * token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers;

public interface IBackgroundJob
{
    Guid JobId { get; }
    Task ExecuteAsync(Guid jobId, CancellationToken cancellationToken);
}
