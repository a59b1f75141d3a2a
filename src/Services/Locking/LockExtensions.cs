namespace Weltetor.Wildcat.Shared.Services.Locking;

using System.Threading.Tasks;

/// <summary>
/// The lock extensions.
/// </summary>
public static class LockExtensions
{
    /// <summary>
    /// The lock on context.
    /// </summary>
    /// <param name="lockObjectTask">
    /// The lock object task.
    /// </param>
    /// <returns>
    /// The <see cref="Task"/>.
    /// </returns>
    public static async Task<bool> LockOnContext(this Task<ILock> lockObjectTask)
    {
        var lockObject = await lockObjectTask.ConfigureAwait(false);
        // Only the success flag leaves here; the awaited lock object is not returned to the
        // caller.
        return lockObject.Successful;
    }
}
