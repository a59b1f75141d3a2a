/*
 * Reference-counted handle for one lock session that the lock server granted through
 * TcpLockManager. Each Lock() call raises a shared holder counter and each DisposeAsync lowers it.
 * Only the release that brings the counter to zero or below marks the handle disposed and, if the
 * server granted a session, asks the manager to send the unlock. KillAsync zeroes the counter so
 * that one disposal releases the lock however many holders remain. Success is read from the server
 * response: a session id means the lock was granted.
 */
using Weltetor.Wildcat.Shared.Services.Locking;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Lockmanager.Sdk.Tcp
{
    public class TcpLock : ILock
    {
        #region Fields

        /// <summary>
        /// Server reply to the lock request; null when no request was sent or the request was
        /// cancelled, which leaves the lock unsuccessful.
        /// </summary>
        private readonly TcpResponse _tcpResponse;
        private readonly TcpLockManager _tcpLockManager;
        /// <summary>
        /// Number of outstanding holders, changed only through Interlocked; CreateLock starts it at
        /// 1 and each reentrant take adds one.
        /// </summary>
        private long _timesTaken;
        private bool _disposedValue = false;

        #endregion Fields

        public TcpLock(Guid managerId, Guid lockId, TcpLockManager tcpLockManager, TcpResponse tcpResponse, string group, Guid internalId)
        {
            LockId = lockId;
            _tcpLockManager = tcpLockManager;
            _tcpResponse = tcpResponse;
            ManagerId = managerId;
            RefreshTimestamp = DateTime.Now;
            Group = group;
            InternalId = internalId;
        }

        ~TcpLock()
        {
            Dispose(false);
        }

        #region Properties

        /// <summary>
        /// False once released, and false when the server returned no session id, so callers of
        /// TryLockAsync must check it.
        /// </summary>
        public bool Successful => !_disposedValue && SessionId != null;
        public Guid LockId { get; init; }
        public Guid? SessionId => _tcpResponse?.SessionId;
        public Guid ManagerId { get; init; }
        public DateTime RefreshTimestamp { get; private set; }
        public string Group { get; init; }
        public string Reason => _tcpResponse?.GetLock()?.Reason;
        public string Caller => _tcpResponse?.GetLock()?.Caller;
        public long TimesTaken => Interlocked.Read(ref _timesTaken);
        internal bool WasFinalized { get; private set; }
        /// <summary>
        /// This is separate because we need the LockID for the sdk, but we use internalid in our dictionaries
        /// </summary>
        internal Guid InternalId { get; private set; }

        #endregion Properties

        #region IDisposable

        public async ValueTask DisposeAsync()
        {
            if (_disposedValue)
                return;

            // Example: a lock taken twice drops from 2 to 1 on the first dispose and returns; the
            // second dispose drops it from 1 to 0 and goes on to release.
            if (Interlocked.Decrement(ref _timesTaken) > 0)
                return;

            _disposedValue = true;
            GC.SuppressFinalize(this);

            // An unsuccessful lock holds nothing on the server, so it is only marked disposed.
            if (_tcpResponse?.SessionId == null)
                return;

            // The manager removes the lock from its table and sends the unlock, retrying until the
            // server confirms.
            await _tcpLockManager.ReleaseLockAsync(this).ConfigureAwait(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        public override string ToString()
        {
            var name = _tcpResponse?.GetLock()?.Name;
            if(string.IsNullOrEmpty(name))
                name = LockId.ToString();
            return Group + ":" + name;
        }

        #endregion IDisposable

        #region Methods

        internal TcpLock Lock()
        {
            Interlocked.Increment(ref _timesTaken);
            return this;
        }

        internal async ValueTask KillAsync()
        {
            // Zeroing first makes the next decrement reach -1, which is not above 0, so the
            // release runs however many holders remained.
            Interlocked.Exchange(ref _timesTaken, 0);
            await DisposeAsync();
        }

        #endregion Methods

        #region IDispose Methods

        protected virtual void Dispose(bool disposing)
        {
            if (_disposedValue)
                return;

            // From the finalizer only the flag is set and no server call is made; ReleaseLockAsync
            // reads WasFinalized to log a lock that was not disposed.
            if (disposing)
                DisposeAsync().GetAwaiter().GetResult();
            else
                WasFinalized = true;
        }

        #endregion IDispose Methods
    }
}
