/*
 * Buffers Hangfire job descriptions in memory and writes them to storage only when Send is called.
 * Each Queue call turns an expression into a Job at once, so its method and argument values are
 * fixed at queue time. Send drains the concurrent queue in FIFO order, creates each job as
 * enqueued, and returns the new ids in that order. Until Send runs, nothing is stored.
 */
using System.Collections.Concurrent;
using System.Linq.Expressions;
using Hangfire;
using Hangfire.Common;
using Hangfire.States;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Hangfire;

public class HangfireWorkerQueue : IBackgroundWorkerQueue
{
    private readonly ConcurrentQueue<Job> _backgroundJobs;

    public HangfireWorkerQueue()
    {
        _backgroundJobs = new ConcurrentQueue<Job>();
    }

    public async Task Queue(Expression<Action> methodCall, CancellationToken cancellationToken)
    {
        var job = Job.FromExpression(methodCall);
        _backgroundJobs.Enqueue(job);
        await Task.CompletedTask;
    }

    public async Task Queue(Expression<Func<Task>> methodCall, CancellationToken cancellationToken)
    {
        var job = Job.FromExpression(methodCall);
        _backgroundJobs.Enqueue(job);
        await Task.CompletedTask;
    }

    public async Task Queue<T>(Expression<Action<T>> methodCall, CancellationToken cancellationToken)
    {
        var job = Job.FromExpression(methodCall);
        _backgroundJobs.Enqueue(job);
        await Task.CompletedTask;
    }

    public async Task Queue<T>(Expression<Func<T, Task>> methodCall, CancellationToken cancellationToken)
    {
        var job = Job.FromExpression(methodCall);
        _backgroundJobs.Enqueue(job);
        await Task.CompletedTask;
    }

    /// <summary>
    /// An empty queue returns an empty list without creating a BackgroundJobClient.
    /// </summary>
    public Task<List<string>> Send(CancellationToken cancellationToken)
    {
        if (_backgroundJobs.IsEmpty) return Task.FromResult(new List<string>());

        var client = new BackgroundJobClient();

        var jobIds = new List<string>();

        // Jobs queued by another thread while this loop runs are also created and returned by this
        // call.
        while (_backgroundJobs.TryDequeue(out var backgroundJob))
        {
            // If Create throws, jobs already created stay created, the failed job is put back at the
            // end of the queue, and the rest stay in the queue for the next Send.
            string jobId;
            try
            {
                jobId = client.Create(backgroundJob, new EnqueuedState());
            }
            catch
            {
                _backgroundJobs.Enqueue(backgroundJob);
                throw;
            }
            jobIds.Add(jobId);
        }

        return Task.FromResult(jobIds);
    }
}
