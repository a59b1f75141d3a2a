/*
 * Blocks the caller until an async delegate finishes. The delegate runs on the thread pool, so its
 * awaits do not resume on the caller's synchronization context. GetResult rethrows any exception
 * unwrapped rather than as an AggregateException.
 */
namespace Weltetor.Wildcat.Shared.Extensions;

public static class TaskExtensions
{
    public static T RunSync<T>(this Func<Task<T>> func)
    {
        return Task.Run(() => func.Invoke()).GetAwaiter().GetResult();
    }

    public static void RunSync(this Func<Task> func)
    {
        Task.Run(() => func.Invoke()).GetAwaiter().GetResult();
    }
}
