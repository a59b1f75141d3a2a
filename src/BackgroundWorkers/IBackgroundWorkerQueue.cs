/*
 * The Queue overloads accept the same four expression shapes as the Enqueue overloads on
 * IBackgroundWorker. Send takes only a cancellation token and returns a list of strings.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers;

public interface IBackgroundWorkerQueue
{
    Task Queue(Expression<Action> methodCall, CancellationToken cancellationToken);
    Task Queue(Expression<Func<Task>> methodCall, CancellationToken cancellationToken);
    Task Queue<T>(Expression<Action<T>> methodCall, CancellationToken cancellationToken);
    Task Queue<T>(Expression<Func<T, Task>> methodCall, CancellationToken cancellationToken);
    Task<List<string>> Send(CancellationToken cancellationToken);
}
