/*
 * Client side of a lock server reached through TcpConnectionManager: it sends lock and unlock
 * requests and tracks the locks this instance holds. Granted locks are kept in _tcpLocks under an
 * internal id built from group and key. A second request for a lock already held here returns the
 * same TcpLock with its count raised, without contacting the server. The name, reason and caller
 * registered for a lock id travel with each lock request. Release flows from TcpLock.DisposeAsync
 * back into ReleaseLockAsync, and disposing the manager force-releases each lock in its table and
 * makes later lock calls throw.
 */
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.Services;
using Weltetor.Wildcat.Shared.Services.Locking;
using Serilog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Lockmanager.Sdk.Tcp
{
    public class TcpLockManager : ILockManager, IAsyncDisposable, IDisposable
    {
        #region Fields

        /// <summary>
        /// Pause between unlock retries; the next field sets the pause between lock retries when
        /// IsHeldLocally is false.
        /// </summary>
        private static readonly TimeSpan _releaseRetryDelay = TimeSpan.FromMilliseconds(10);
        private static readonly TimeSpan _lockRetryDelay = TimeSpan.FromMilliseconds(5);

        private readonly ILogger _logger;
        private readonly IEnvironmentService _environmentService;
        /// <summary>
        /// Random per instance; a stored TcpLock is reused for a reentrant call only when its
        /// ManagerId matches this value.
        /// </summary>
        private readonly Guid _managerId;
        private readonly IXCorrelationIdProvider _iXCorrelationIdProvider;
        private readonly TcpConnectionManager _tcpConnectionManager;
        /// <summary>
        /// Keyed by the internal id from CreateLock, and holds only locks whose Successful was true
        /// when they were created.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, TcpLock> _tcpLocks;
        /// <summary>
        /// Not concurrent: every access locks on the dictionary itself.
        /// </summary>
        private readonly Dictionary<Guid, (string, string, string)> _lockNames;
        private bool _disposedValue = false;

        #endregion Fields

        #region Properties

        #endregion Properties

        #region IDisposable

        public TcpLockManager(TcpConnectionManager tcpConnectionManager,
            IXCorrelationIdProvider iXCorrelationIdProvider,
            IEnvironmentService environmentService,
            ILogger logger)
        {
            // Fills the static property table that TcpMessage needs to unwrap protobuf replies;
            // later calls return at once.
            TcpMessage.SetPropertyInfoData();
            _tcpLocks = new();
            _managerId = Guid.NewGuid();
            _lockNames = [];
            _tcpConnectionManager = tcpConnectionManager;
            _iXCorrelationIdProvider = iXCorrelationIdProvider;
            _environmentService = environmentService;
            _logger = logger;
        }

        ~TcpLockManager()
        {
            Dispose(false);
        }

        #endregion IDisposable

        #region Methods

        public async Task<ILock> LockAsync(LockRequest lockRequest, CancellationToken cancellationToken)
        {
            // A name already registered for the id is kept; the request's name, reason and caller
            // apply only to ids not yet registered.
            lock (_lockNames)
                if (!_lockNames.ContainsKey(lockRequest.LockId))
                    RegisterLockName(lockRequest.LockId, lockRequest.Name, lockRequest.Reason, lockRequest.Caller);

            // The timeout is folded into the token, so its expiry ends the wait the same way
            // cancellation does.
            if (lockRequest.Timeout != null)
            {
                using var timeoutSource = new CancellationTokenSource((TimeSpan)lockRequest.Timeout);
                using var linkedSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeoutSource.Token);

                return await LockAsync(lockRequest.LockId, lockRequest.Group, linkedSource.Token);
            }

            return await LockAsync(lockRequest.LockId, lockRequest.Group, cancellationToken);
        }

        public Task<ILock> TryLockAsync(LockRequest lockRequest, CancellationToken cancellationToken)
        {
            // With a timeout the call waits like LockAsync, bounded by that timeout, instead of
            // making a single attempt.
            if (lockRequest.Timeout != null)
                return LockAsync(lockRequest, cancellationToken);

            lock (_lockNames)
                if (!_lockNames.ContainsKey(lockRequest.LockId))
                    RegisterLockName(lockRequest.LockId, lockRequest.Name, lockRequest.Reason, lockRequest.Caller);

            return TryLockAsync(lockRequest.LockId, lockRequest.Group, cancellationToken);
        }

        public async Task<LockStatus> CheckIsLockedAsync(Guid key, string group, CancellationToken cancellationToken)
        {
            // A successful lock held by this manager answers without a server round trip.
            if (GetInternalIdIfExists(key, group) is Guid guid && _tcpLocks.TryGetValue(guid, out TcpLock @lock))
                return new(true, @lock.Reason, @lock.Caller);

            // The request is repeated with no delay until the server answers with Succeeded
            // status; disposing the manager ends the loop with TaskCanceledException.
            while (!_disposedValue)
            {
                var request = TcpRequest.CreateGetlockRequest(_iXCorrelationIdProvider?.CorrelationId, key, group);
                var result = await _tcpConnectionManager.SendRequest(request).ConfigureAwait(false);

                if (result.Status == ResponseStatus.Succeeded)
                {
                    // The lock counts as locked only when a Get reply carries a session id; a
                    // succeeded reply with any other command reads as unlocked.
                    var model = result.Command == TcpCommand.Get ?
                        result.GetData<SendModelsGet>() : null;
                    return new(model?.SessionId != null, model?.Reason, model?.Caller);
                }
            }
            throw new TaskCanceledException("TcpLockManager is disposed");
        }

        public Task<LockStatus> CheckIsLockedAsync(Guid key, CancellationToken cancellationToken)
        {
            return CheckIsLockedAsync(key, _environmentService.ServiceGroupName, cancellationToken);
        }

        public async ValueTask DisposeAsync()
        {
            if (_disposedValue)
                return;

            // Set before releasing, so new lock calls throw and ReleaseLockAsync skips its table
            // bookkeeping for these locks.
            _disposedValue = true;
            foreach (var id in _tcpLocks.Keys)
                if (_tcpLocks.TryRemove(id, out TcpLock lck))
                    await lck.KillAsync().ConfigureAwait(false);
        }

        public async Task<ILock> LockAsync(Guid key, string group, CancellationToken cancellationToken)
        {
            if (_disposedValue)
                throw new TaskCanceledException("TcpLockManager is disposed");

            // Polls every 100 ms for a connection. This wait sits outside the try below, so
            // cancellation here throws OperationCanceledException to the caller.
            while (!_tcpConnectionManager.GetHasAvailableConnection())
            {
                if (_tcpConnectionManager.IsShuttingDown)
                    throw new TaskCanceledException("TcpConnectionManager is shutting down");
                await Task.Delay(100, cancellationToken).ConfigureAwait(false);
            }

            // A null or empty group means the service's own group, here and in TryLockAsync.
            if (string.IsNullOrEmpty(group))
                group = _environmentService.ServiceGroupName;

            var id = GetInternalIdIfExists(key, group);
            // Reentrant path: the existing TcpLock comes back with its count raised, and each
            // return needs its own dispose.
            if (id != null && _tcpLocks.TryGetValue((Guid)id, out TcpLock ourLock))
            {
                if (ourLock.ManagerId == _managerId && ourLock.Successful)
                    return ourLock.Lock();
                else
                    ourLock = null; // another service has it so we wait our turn
            }

            var (name, reason, caller) = GetName(key);
            // One session id serves every retry of this call.
            var sessionId = Guid.NewGuid();
            TcpResponse result = null;

            try
            {
                while (true)
                {
                    result = await _tcpConnectionManager.SendRequest(TcpRequest.
                        CreateLockRequest(_iXCorrelationIdProvider?.CorrelationId, key, sessionId, name, group, reason, caller))
                        .ConfigureAwait(false);

                    // A session id in the reply means the server granted the lock; without one the
                    // loop tries again.
                    if (result.SessionId != null || cancellationToken.IsCancellationRequested)
                        break;

                    // When IsHeldLocally reports the key, the loop waits on
                    // WaitForLocalReleaseAsync instead of polling every 5 ms.
                    if (_tcpConnectionManager.IsHeldLocally(key, group))
                        await _tcpConnectionManager.WaitForLocalReleaseAsync(key, group, cancellationToken).ConfigureAwait(false);
                    else
                        await Task.Delay(_lockRetryDelay, cancellationToken).ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException)
            {
            }

            // After cancellation or timeout, result holds the last refused reply or null, so the
            // returned lock is unsuccessful and callers should check Successful.
            return CreateLock(key, group, result);
        }

        public Task<ILock> LockAsync(Guid key, CancellationToken cancellationToken)
        {
            return LockAsync(key, _environmentService.ServiceGroupName, cancellationToken);
        }

        //ILockManager
        #region ILockManager

        public void RegisterLockName(Guid lockId, string name, string reason = null, [CallerFilePath] string caller = null)
        {
            // An empty name unregisters the id, so later lock requests for it go out with null
            // name, reason and caller.
            if (string.IsNullOrEmpty(name))
            {
                lock (_lockNames)
                    if (_lockNames.ContainsKey(lockId))
                        _lockNames.Remove(lockId);
                return;
            }

            // Name and reason are cut to their first 50 characters, so a 60-character name keeps
            // characters 0 to 49; caller is not shortened.
            if (!string.IsNullOrEmpty(name) && name.Length > 50)
                name = name[..50];

            if (!string.IsNullOrEmpty(reason) && reason.Length > 50)
                reason = reason[..50];

            var lockData = (name: name, reason: reason, caller: caller);
            // Adds or overwrites, so the latest registration wins.
            lock (_lockNames)
                if (!_lockNames.TryAdd(lockId, lockData))
                    _lockNames[lockId] = lockData;
        }

        /// <exception cref="TaskCanceledException">Thrown if the TcpLockManager is dispoed, typically during shutdown.</exception>
        /// <returns>An empty ILock or a TcpLock that needs to be disposed.  Unlike LockAsync, use (ILock ourLock).Successful to confirm the lock was taken or not.</returns>
        /// <remarks>
        /// returns what is essentially nothing if something went wrong in communication and we dont know
        /// </remarks>
        public async Task<ILock> TryLockAsync(Guid key, string group, CancellationToken cancellationToken)
        {
            if (_disposedValue)
                throw new TaskCanceledException("TcpLockManager is disposed");

            if (string.IsNullOrEmpty(group))
                group = _environmentService.ServiceGroupName;

            // Without a connection no request is sent, and an unsuccessful lock is returned at
            // once.
            if (!_tcpConnectionManager.GetHasAvailableConnection())
                return CreateLock(key, group, null);

            var id = GetInternalIdIfExists(key, group);
            // A lock this manager already holds comes back with its count raised.
            if (id != null && _tcpLocks.TryGetValue((Guid)id, out TcpLock ourLock) && ourLock.ManagerId == _managerId)
                return ourLock.Lock();

            TcpResponse result = null;
            var sessionId = Guid.NewGuid();
            var (name, reason, caller) = GetName(key);
            try
            {
                // Single attempt: a refusal yields an unsuccessful lock rather than a wait.
                result = await _tcpConnectionManager.SendRequest(TcpRequest.
                    CreateLockRequest(_iXCorrelationIdProvider?.CorrelationId, key, sessionId, name, group, reason, caller))
                    .ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
            }

            return CreateLock(key, group, result);
        }

        public Task<ILock> TryLockAsync(Guid key, CancellationToken cancellationToken)
        {
            return TryLockAsync(key, _environmentService.ServiceGroupName, cancellationToken);
        }

        public async Task<ILock> TryLockWithTimeoutAsync(Guid key, TimeSpan timeout, CancellationToken cancellationToken)
        {
            // Waits through LockAsync in the service group until the lock is granted, the timeout
            // passes or the caller cancels. Expiry during the connection wait throws; expiry later
            // gives an unsuccessful lock.
            using var timeoutSource = new CancellationTokenSource(timeout);
            using var linkedSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeoutSource.Token);

            return await LockAsync(key, linkedSource.Token);
        }

        #endregion ILockmanager

        #endregion Methods

        //LockManagerExtensions
        #region LockManagerextensions

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public Guid ToKey(long id, long salt)
        {
            // The 16 bytes are id then salt, each in BitConverter's machine byte order; for id 1
            // and salt 2 the registered name is Long:1 Salt:2.
            var guidBytes = new byte[16];
            BitConverter.TryWriteBytes(guidBytes.AsSpan(), id);
            BitConverter.TryWriteBytes(guidBytes.AsSpan(8), salt);
            var ret = new Guid(guidBytes);
            RegisterLockName(ret, $"Long:{id} Salt:{salt}");
            return ret;
        }

        public Guid ToKey(string key)
        {
            // Starts from the bytes 0 to 15 and XORs each UTF-8 byte of the key into position i
            // mod 16, so keys longer than 16 bytes wrap around. Example: key A (byte 65) changes
            // only byte 0, from 0 to 65.
            var guidBytes = new byte[16];
            for (var i = 0; i < guidBytes.Length; i++)
                guidBytes[i] = (byte)i;
            var keyBytes = Encoding.UTF8.GetBytes(key);
            for (var i = 0; i < keyBytes.Length; i++)
                guidBytes[i % guidBytes.Length] ^= keyBytes[i];
            var ret = new Guid(guidBytes);
            RegisterLockName(ret, "String:" + key);
            return ret;
        }

        public void RegisterLockName(Guid lockId, string name)
        {
            // Registers with an empty reason; CallerFilePath sets caller to this source file's
            // path.
            RegisterLockName(lockId, name, string.Empty);
        }

        public Task<bool> LockOnContextAsync(Guid lockId, TimeSpan timeout, CancellationToken cancellationToken)
        {
            return TryLockWithTimeoutAsync(lockId, timeout, cancellationToken).LockOnContext();
        }

        #endregion LockManagerextensions

        #region IDispose Methods

        //Called from the TcpLock and does server communication
        internal async Task ReleaseLockAsync(TcpLock tcpLock)
        {
            // A lock the server never granted needs no unlock.
            var sessionId = tcpLock.SessionId;
            if (sessionId == null)
                return;

            bool removed;
            // While the manager is live the lock leaves the table here; during manager disposal
            // DisposeAsync has already removed it.
            if (!_disposedValue)
            {
                removed = _tcpLocks.TryRemove(tcpLock.InternalId, out TcpLock _);
                // Logs an error when the lock was finalized before its release, or when it was not
                // in the table at all.
                if (removed && tcpLock.WasFinalized)
                    using (Serilog.Context.LogContext.PushProperty("LockId", tcpLock.LockId))
                    using (Serilog.Context.LogContext.PushProperty("LockName", tcpLock.ToString()))
                    using (Serilog.Context.LogContext.PushProperty("SessionId", tcpLock.SessionId))
                        _logger.Error($"A lock was not disposed: {tcpLock}");
                else if (!removed)
                    using (Serilog.Context.LogContext.PushProperty("LockId", tcpLock.LockId))
                    using (Serilog.Context.LogContext.PushProperty("LockName", tcpLock.ToString()))
                    using (Serilog.Context.LogContext.PushProperty("SessionId", tcpLock.SessionId))
                        _logger.Error($"A lock was released that wasnt held: {tcpLock}");
            }

            TcpResponse result;
            // Retries every 10 ms until the server reports Succeeded; a cancelled send counts as a
            // failure and is retried.
            do
            {
                // Retrying stops, with a warning, once the connection manager is shutting down.
                if (_tcpConnectionManager.IsShuttingDown)
                {
                    using (Serilog.Context.LogContext.PushProperty("LockId", tcpLock.LockId))
                    using (Serilog.Context.LogContext.PushProperty("LockName", tcpLock.ToString()))
                    using (Serilog.Context.LogContext.PushProperty("SessionId", sessionId))
                        _logger.Warning($"Lock release abandoned during shutdown, the server releases it when the connection closes: {tcpLock}");
                    return;
                }

                try
                {
                    result = await _tcpConnectionManager.SendRequest(TcpRequest.
                    CreateUnlockRequest(_iXCorrelationIdProvider?.CorrelationId, (Guid)tcpLock.SessionId, tcpLock.LockId, tcpLock.Group)).ConfigureAwait(false);
                }
                catch (OperationCanceledException e)
                {
                    _logger.Warning(e, "Release lock operation cancelled.");
                    result = null;
                }

                if (result == null || result.Status != ResponseStatus.Succeeded)
                    await Task.Delay(_releaseRetryDelay).ConfigureAwait(false);
            }
            while (result == null || result.Status != ResponseStatus.Succeeded);
        }

        #endregion IDispose Methods

        #region HelperMethods

        protected virtual void Dispose(bool disposing)
        {
            // Dispose and the finalizer both come here, and both block on DisposeAsync, which
            // releases each lock still in the table.
            if (!_disposedValue)
                DisposeAsync().GetAwaiter().GetResult();
        }

        private ILock CreateLock(Guid id, string group, TcpResponse tcpResponse)
        {
            // The internal id is derived from both group and key, the same way
            // GetInternalIdIfExists derives it.
            var internalGuid = GuidExtensions.StringToGuid(group).MergeGuid(id);
            var tcpLock = new TcpLock(_managerId, id, this, tcpResponse, group, internalGuid);
            // Only granted locks are tracked; TryAdd leaves an existing entry in place when the id
            // is already present.
            if (tcpLock.Successful)
                _tcpLocks.TryAdd(tcpLock.InternalId, tcpLock);
            // The new lock leaves here with a holder count of 1.
            return tcpLock.Lock();
        }

        private (string name, string reason, string caller) GetName(Guid lockId)
        {
            lock (_lockNames)
                if (_lockNames.TryGetValue(lockId, out var names))
                    return names;
            // An unregistered id sends null name, reason and caller.
            return (null, null, null);
        }

        private Guid? GetInternalIdIfExists(Guid lockId, string group)
        {
            var internalGuid = GuidExtensions.StringToGuid(group).MergeGuid(lockId);
            // Returns null when no lock is stored or the stored one is no longer Successful.
            return _tcpLocks.TryGetValue(internalGuid, out var tcpLock) && tcpLock.Successful ? internalGuid : null;
        }

        #endregion HelperMethods
    }
}
