/*
 * Lets one waiter sleep for a bounded time and lets another thread wake it early. Idle creates a
 * CancellationTokenSource under a lock and waits on it linked with the caller's token, then clears
 * it in finally. Interrupt cancels that source while a wait is running and otherwise does nothing.
 * A second Idle started during a wait throws.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Failboxes;

public class FailboxIdleObject : IDisposable, IFailboxInteruptObject
{
    private readonly object _syncRoot = new();

    private CancellationTokenSource? _cancellationTokenSource;

    public void Interrupt()
    {
        lock (_syncRoot)
        {
            // With no waiter, or one already cancelled, Interrupt returns at once. An interrupt
            // that arrives between waits is therefore dropped rather than remembered.
            if (_cancellationTokenSource is null || _cancellationTokenSource.IsCancellationRequested)
            {
                return;
            }

            _cancellationTokenSource.Cancel();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    internal async Task Idle(TimeSpan sleepTime, CancellationToken cancellationToken)
    {
        // A zero or negative time returns without waiting. A time above one hour is cut to one
        // hour, so a 90-minute request sleeps 60 minutes.
        if (sleepTime <= TimeSpan.Zero)
        {
            return;
        }

        if (sleepTime > TimeSpan.FromHours(1))
        {
            sleepTime = TimeSpan.FromHours(1);
        }

        try
        {
            lock (_syncRoot)
            {
                if (_cancellationTokenSource is not null)
                {
                    throw new ApplicationException("Cancellationtokensource isnt null in ProducerIdleObject when it should be.");
                }

                _cancellationTokenSource = new CancellationTokenSource();
            }

            using var linkedSource = CancellationTokenSource.CreateLinkedTokenSource(_cancellationTokenSource.Token, cancellationToken);
            try
            {
                // If either token is cancelled, the wait ends early and the exception is
                // swallowed. Idle then returns normally whether it slept out, was interrupted, or
                // the caller cancelled.
                await Task.Delay(sleepTime, linkedSource.Token);
            }
            catch (TaskCanceledException)
            {
                // The task might be cancelled due to the fact that any of the three tokens have been cancelled.
            }
        }
        finally
        {
            lock (_syncRoot)
            {
                _cancellationTokenSource?.Dispose();
                _cancellationTokenSource = null;
            }
        }
    }

    protected virtual void Dispose(bool finalize)
    {
        // Interrupt wakes any running wait before the source is disposed and cleared.
        Interrupt();

        lock (_syncRoot)
        {
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = null;
        }
    }
}
