namespace Weltetor.Wildcat.Shared.Services.Locking;

/// <summary>
/// Successful must be checked before the guarded work runs, since try methods return a lock object
/// even when it was not taken.
/// </summary>
public interface ILock : IAsyncDisposable, IDisposable
{
    public bool Successful { get; }

    /// <summary>
    /// Counts how many times this lock was taken.
    /// </summary>
    public long TimesTaken { get; }

    public Guid LockId { get; }

    public string? Reason { get; }

    public string? Caller { get; }

    // Obsolete synchronous dispose — blocks the calling thread on a TCP round-trip.
    // Use 'await using' / DisposeAsync instead.
    [Obsolete("Use 'await using' (DisposeAsync) instead. Synchronous Dispose blocks the thread on a TCP round-trip.", false)]
    public void Dispose();
}
