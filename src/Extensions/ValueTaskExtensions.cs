/*
 * Blocks the caller on ValueTask delegates in the same way. Each ValueTask is converted with
 * AsTask inside Task.Run, so it is consumed exactly once, and the calling thread waits on
 * GetResult.
 */
namespace Weltetor.Wildcat.Shared.Extensions;

public static class ValueTaskExtensions
{
    public static T RunSync<T>(this Func<ValueTask<T>> func)
    {
        return Task.Run(() => func.Invoke().AsTask()).GetAwaiter().GetResult();
    }

    public static void RunSync(this Func<ValueTask> func)
    {
        Task.Run(() => func.Invoke().AsTask()).GetAwaiter().GetResult();
    }
}
