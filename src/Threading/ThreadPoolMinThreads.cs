/*
 * Raises the thread pool's minimum worker and completion-port threads to the processor count times
 * a per-core factor. It then logs the values and returns whether the runtime accepted them.
 */
using Serilog;

namespace Weltetor.Wildcat.Shared.Threading;

public static class ThreadPoolMinThreads
{
    public static bool SetFromProcessorCount(ILogger logger, int threadsPerProcessorCore)
    {
        // The factor must lie between 0 and 64; any other value throws before the pool is changed.
        if (threadsPerProcessorCore > 64)
        {
            throw new ArgumentException("threadsPerProcessorCore should not be greater than 64 to avoid excessive thread creation.", nameof(threadsPerProcessorCore));
        }
        if (threadsPerProcessorCore < 0)
        {
            throw new ArgumentException("threadsPerProcessorCore should not be negative.", nameof(threadsPerProcessorCore));
        }

        var processorCount = Environment.ProcessorCount;
        // Both minimums use the same product, so 8 cores with a factor of 4 gives 32 each.
        var minWorkerThreads = processorCount * threadsPerProcessorCore;
        var minCompletionPortThreads = processorCount * threadsPerProcessorCore;
        var success = ThreadPool.SetMinThreads(minWorkerThreads, minCompletionPortThreads);
        logger.Information("ThreadPool.SetMinThreads configured: ProcessorCount={ProcessorCount}, ThreadsPerCore={ThreadsPerCore}, WorkerThreads={WorkerThreads}, CompletionPortThreads={CompletionPortThreads}, Success={SetMinThreadsSucceeded}",
            processorCount, threadsPerProcessorCore, minWorkerThreads, minCompletionPortThreads, success);

        return success;
    }

}
