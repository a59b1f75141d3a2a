/*
 * Keeps a pool of authenticated TCP connections to a lock manager service, sends requests over
 * them, and tracks the locks this process holds. The constructor starts a long-running background
 * loop that ticks again and again. Each tick drops dead or timed-out connections and opens new
 * ones up to a minimum, backing off exponentially when no attempt succeeds. It also adds or
 * removes extra connections based on a shared pressure counter, pings connections, and warns about
 * long-held locks. SendRequest checks out a connection, waiting and retrying on connection errors.
 * It records granted and released locks in a local table, and a release completes
 * WaitForLocalReleaseAsync waiters. GetTcpConnection moves the pressure counter up when no
 * connection is free and down when one is, and the loop reads it to grow or shrink the pool.
 * Dispose cancels the loop, releases waiters, waits for the loop to end and then disposes every
 * connection.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Weltetor.Wildcat.Shared.Metrics;
using Weltetor.Wildcat.Shared.Metrics.Counters;
using Weltetor.Wildcat.Shared.Metrics.Gauges;
using Serilog;

namespace Weltetor.Wildcat.Shared.Lockmanager.Sdk.Tcp;

public class TcpConnectionManager : IDisposable
{
    /// <summary>
    /// Minimum interval between keep-alive ping rounds; KeepAliveConnections does nothing until the
    /// stopwatch has passed it.
    /// </summary>
    private static readonly TimeSpan _longLastingCheckRecheckTime = TimeSpan.FromSeconds(3);
    /// <summary>
    /// Reconnect backoff starts here and doubles after each failed round until it reaches the
    /// maximum below: 0.5 s, 1 s, 2 s, 4 s, 8 s, 10 s, 10 s.
    /// </summary>
    private static readonly TimeSpan _initialReconnectDelay = TimeSpan.FromMilliseconds(500);
    private static readonly TimeSpan _maxReconnectDelay = TimeSpan.FromSeconds(10);
    private readonly CancellationTokenSource _cancellationTokenSource;
    private readonly ILogger _logger;
    private readonly ILockmanagerSettings _lockmanagerSettings;
    private readonly bool _willLogDebug;
    /// <summary>
    /// Only authorized connections live here: CreateConnection adds one after a successful
    /// handshake, and CheckDeadConnections removes those that are disconnected or timed out.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, TcpConnection> _connections;
    private readonly IGauge? _ping;
    private readonly IGauge? _pressure;
    private readonly IGauge? _pendingSdkRequests;
    private readonly IGauge? _tcpConnectionsGauge;
    private readonly IGauge? _tcpHeldLocks;
    private readonly ICounter? _totalRequests;
    private readonly ICounter? _totalRequestTime;
    private readonly ICounter? _totalSlowRequests;
    private readonly ICounter? _totalSlowRequestTime;
    /// <summary>
    /// Locks granted to this process, keyed by the lock's SessionId rather than its lock Id, so
    /// FindHeldLock has to scan the values by Id and Group.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, HeldLock> _locks;
    /// <summary>
    /// One completion source per lock Id and group, shared by all WaitForLocalReleaseAsync callers;
    /// it is removed when signalled, so a later wait gets a fresh one.
    /// </summary>
    private readonly ConcurrentDictionary<(Guid LockId, string? Group), TaskCompletionSource> _localReleaseSignals;
    private readonly int _maxConnections;
    private readonly int _minConnections;
    private readonly Task _task;
    private readonly Stopwatch _keepAliveTimer = new();
    /// <summary>
    /// Live connection count minus the minimum, recomputed on every tick; it is negative while the
    /// pool is below its minimum.
    /// </summary>
    private int _overConnections;
    /// <summary>
    /// Positive values mean requests found no free connection and negative values mean they found
    /// one. Request threads and the loop change it only through Interlocked calls, mostly within
    /// about -1000 to 1000.
    /// </summary>
    private long _connectionPressure;
    /// <summary>
    /// Failed connection or handshake attempts since the last success; CreateConnection resets it
    /// on success and uses it to thin out the log.
    /// </summary>
    private long _handshakeFailures;
    private volatile bool _disposedValue;
    private volatile bool _hasConnection;
    private volatile bool _hasCompleteConnection;
    /// <summary>
    /// Cleared in ProcessAsync's finally block; Dispose spins on it until the loop has exited.
    /// </summary>
    private volatile bool _isAlive;
    /// <summary>
    /// Backoff state that only CheckConnections reads and writes; zero and MinValue mean no backoff
    /// is active.
    /// </summary>
    private TimeSpan _reconnectDelay = TimeSpan.Zero;
    private DateTime _nextReconnectAttempt = DateTime.MinValue;

    static TcpConnectionManager()
    {
        // Requests taking at least this many milliseconds are counted in the slow metrics and
        // logged as warnings.
        SlowMs = 1000;
        // Interval between repeated warnings for the same held lock in CheckLongLocks.
        LongLockWaringTime = TimeSpan.FromMinutes(5);
    }

    public TcpConnectionManager(ILockmanagerSettings lockServiceConnectionInfo, ILogger logger, IMetricsManager? metricsManager = null)
    {
        _cancellationTokenSource = new CancellationTokenSource();
        ApplicationSessionId = Guid.NewGuid();
        _hasConnection = false;
        _hasCompleteConnection = false;
        _connections = new ConcurrentDictionary<Guid, TcpConnection>();
        _logger = logger;
        _lockmanagerSettings = lockServiceConnectionInfo;
        _willLogDebug = _logger.IsEnabled(Serilog.Events.LogEventLevel.Debug);
        // The minimum is forced to at least 1 and the maximum to at least the minimum; for
        // example, settings of 0 and 0 give 1 and 1.
        _minConnections = Math.Max(1, lockServiceConnectionInfo.Connections);
        _maxConnections = Math.Max(_minConnections, lockServiceConnectionInfo.MaxOverConnections);
        _ping = metricsManager?.GetGauge("lockmanager_ping");
        _pressure = metricsManager?.GetGauge("lockmanager_pressure");
        _pendingSdkRequests = metricsManager?.GetGauge("lockmanager_pending_requests");
        _tcpConnectionsGauge = metricsManager?.GetGauge("lockmanager_tcp_connections");
        _tcpHeldLocks = metricsManager?.GetGauge("lockmanager_container_locks");
        _totalRequests = metricsManager?.GetCounter("lockmanager_total_requests");
        _totalRequestTime = metricsManager?.GetCounter("lockmanager_total_requests_time");
        _totalSlowRequests = metricsManager?.GetCounter("lockmanager_total_slow_requests");
        _totalSlowRequestTime = metricsManager?.GetCounter("lockmanager_total_slow_requests_time");
        _tcpConnectionsGauge?.Set(0);
        _pendingSdkRequests?.Set(0);
        TcpMessage.SetPropertyInfoData();
        _locks = new();
        _localReleaseSignals = new();
        _keepAliveTimer.Start();
        // LongRunning gives the loop its own thread, because WaitAfterTick blocks with
        // Thread.Sleep. Unwrap makes _task finish when the async loop ends rather than at its
        // first await.
        _task = Task.Factory.StartNew(() => ProcessAsync(_cancellationTokenSource.Token), CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default).Unwrap();
        _overConnections = 0;
        _connectionPressure = 0;
        _isAlive = true;
    }

    public static long SlowMs { get; set; }

    public static TimeSpan LongLockWaringTime { get; set; }

    public Guid ApplicationSessionId { get; init; }

    /// <summary>
    /// Readers see the value clamped to plus or minus 1000, even if the raw counter briefly steps
    /// past it.
    /// </summary>
    public long ConnectionPressure => Math.Clamp(Interlocked.Read(ref _connectionPressure), -1000, 1000);

    public int OverConnections => _overConnections;

    public bool IsShuttingDown => _disposedValue;

    /// <summary>
    /// Called after every SendRequest with the request, the response or a failed substitute, the
    /// time spent getting a connection and the time spent on the request itself.
    /// </summary>
    public Action<TcpRequest, TcpResponse, TimeSpan, TimeSpan>? OnRequest { get; set; }


    /// <summary>
    /// Connections reserved for unlocks don't count, so this can return false while only the
    /// reserved connection is up.
    /// </summary>
    public bool GetHasAvailableConnection()
    {
        if (_connections.IsEmpty)
        {
            return false;
        }

        foreach (KeyValuePair<Guid, TcpConnection> connection in _connections)
        {
            if (!connection.Value.ReservedForUnlock && connection.Value.IsConnected)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Polls every millisecond for flags set by CheckDeadConnections; waitForAll waits until the
    /// count reaches the minimum. Cancellation surfaces as an exception from Task.Delay.
    /// </summary>
    public async Task WaitForConnection(bool waitForAll, CancellationToken cancellationToken)
    {
        if (waitForAll)
        {
            while (!_hasCompleteConnection)
            {
                await Task.Delay(1, cancellationToken);
            }
        }
        else
        {
            while (!_hasConnection)
            {
                await Task.Delay(1, cancellationToken);
            }
        }
    }

    /// <summary>
    /// Lock requests for a lock already held locally are answered without the network. Other
    /// requests retry without limit on connection errors, and successful lock and unlock responses
    /// update the local lock table.
    /// </summary>
    public async Task<TcpResponse> SendRequest(TcpRequest request) 
    {
        var sw = Stopwatch.StartNew();

        TcpConnection? tcpConnection = null;
        TcpResponse?  tcpResponse = null;
        TimeSpan connectionTime = TimeSpan.Zero;
        TimeSpan requestTime = TimeSpan.Zero;
        CancellationToken cancellationToken;
        // Reading Token after the source has been disposed throws ObjectDisposedException, which
        // is reported here as the same shutdown cancellation.
        try
        {
            if (_disposedValue)
            {
                throw new OperationCanceledException("TCP LockManager shutting down.");
            }

            cancellationToken = _cancellationTokenSource.Token;
        }
        catch (ObjectDisposedException)
        {
            throw new OperationCanceledException("TCP LockManager shutting down.");
        }

        _pendingSdkRequests?.Increase(1);
        try
        {
            if (request.RequestType == TcpCommand.Lock)
            {
                // The same session gets back its existing lock; any other session fails
                // immediately, without asking the server.
                HeldLock? heldLock = FindHeldLock(request.LockId, request.Group);
                if (heldLock != null)
                {
                    return heldLock.SessionId == request.SessionId
                        ? new TcpResponse(heldLock)
                        : new TcpResponse(request).UpdateStatus(ResponseStatus.Failed);
                }
            }

            // These request types may also use the connection reserved for unlocks, so they are
            // not blocked behind ordinary lock traffic.
            var isUnlockRequest = request.RequestType == TcpCommand.Unlock 
                || request.RequestType == TcpCommand.Auth
                || request.RequestType == TcpCommand.Ping;
            var tryAgain = false;
            do
            {
                try
                {
                    // The connection from a failed attempt is checked back in before a new one is
                    // taken, so a retry never holds two connections.
                    tcpConnection?.Checkin();
                    tcpConnection = null;
                    tcpConnection = GetTcpConnection(isUnlockRequest);
                    // Spins at 1 ms intervals; each miss raises the pressure in GetTcpConnection,
                    // which is what makes the loop open an extra connection. After disposal
                    // GetTcpConnection returns null and Task.Delay throws, which ends the request.
                    while (tcpConnection == null)
                    {
                        await Task.Delay(1, cancellationToken).ConfigureAwait(false);
                        tcpConnection = GetTcpConnection(isUnlockRequest);
                    }

                    // connectionTime is the time spent waiting for a connection, and requestTime
                    // is the rest, measured from the same stopwatch.
                    connectionTime = sw.Elapsed;
                    tcpResponse = await tcpConnection.DoRequest(request, cancellationToken).ConfigureAwait(false);
                    requestTime = (sw.Elapsed - connectionTime);
                    tryAgain = false;
                }
                catch (Exception e)
                {
                    using var _ = Serilog.Context.LogContext.PushProperty("ApplicationSessionId", ApplicationSessionId);
                    using var __ = Serilog.Context.LogContext.PushProperty("XCorrelationId", request.XCorrelationId);
                    using var ___ = Serilog.Context.LogContext.PushProperty("LockId", request.LockId);
                    using var ____ = Serilog.Context.LogContext.PushProperty("LockName", request.Data?.ToString());
                    using var _____ = Serilog.Context.LogContext.PushProperty("SessionId", request.SessionId);
                    using var ______ = Serilog.Context.LogContext.PushProperty("LockRequestType", request.RequestType);
                    // Cancellation at shutdown ends the retry loop. Connection errors, including a
                    // timeout that is not shutdown, retry without limit; any other exception ends
                    // the loop with a failed response.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        _logger.Warning("TCP LockManager shutting down.");
                        throw new OperationCanceledException("TCP LockManager shutting down.");
                    }

                    if (e is SocketException || e is OperationCanceledException || e is IOException)
                    {
                        _logger.Warning("Connection lost during lock");
                        tryAgain = true;
                    }
                    else
                    {
                        _logger.Error(e, "Lockmanager request failure");
                        tryAgain = false;
                    }
                }
            } while (tryAgain);

            // tcpResponse is still null when the loop ended on a non-connection exception, so the
            // caller gets a failed response instead.
            tcpResponse ??= new TcpResponse(request).UpdateStatus(ResponseStatus.Failed);
            var error = tcpResponse.GetError();
            if (error?.Exception != null)
            {
                // A response error that carries an exception is thrown to the caller rather than
                // returned.
                throw new TcpLockManagerException(error.Exception, error.Message);
            }

            if (tcpResponse.Status == ResponseStatus.Succeeded)
            {
                if (request.RequestType == TcpCommand.Lock)
                {
                    var heldLock = tcpResponse.GetLock();
                    if (heldLock?.SessionId != null)
                    {
                        // A second grant with the same SessionId overwrites the earlier entry.
                        if (!_locks.TryAdd(heldLock.SessionId.Value, heldLock))
                        {
                            _locks[heldLock.SessionId.Value] = heldLock;
                        }
                    }
                }
                else if (request.RequestType == TcpCommand.Unlock)
                {
                    var send = tcpResponse.GetUnlock(); 
                    if (send?.LockId != null)
                    {
                        // The entry is removed by the request's SessionId; an unlock request
                        // without one throws here when .Value is read.
                        _locks.TryRemove(request.SessionId!.Value, out _);
                        // Completes any WaitForLocalReleaseAsync callers waiting on this lock and
                        // group.
                        SignalLocalRelease(request.LockId, request.Group);
                    }
                }
            }

            return tcpResponse;
        }
        finally
        {
            // The last connection used is always returned to the pool, whether the request
            // succeeded, failed or threw.
            tcpConnection?.Checkin();
            sw.Stop();
            _pendingSdkRequests?.Decrease(1);
            _totalRequests?.Increase(1);
            _totalRequestTime?.Increase(sw.ElapsedMilliseconds);
            if (OnRequest != null)
            {
                // When no connection was obtained, for example on the early return for a lock
                // already held, the whole elapsed time is reported as connection time.
                if (connectionTime == TimeSpan.Zero && requestTime == TimeSpan.Zero)
                {
                    connectionTime = sw.Elapsed;
                }

                OnRequest.Invoke(request, tcpResponse ?? new TcpResponse(request).UpdateStatus(ResponseStatus.Failed), connectionTime, requestTime);
            }

            // For example, with SlowMs at 1000, a 1200 ms request adds 1 to the slow count and
            // 1200 to the slow time, and is logged with its timing split.
            if (sw.ElapsedMilliseconds >= SlowMs)
            {
                _totalSlowRequests?.Increase(1);
                _totalSlowRequestTime?.Increase(sw.ElapsedMilliseconds);
                using var _ = Serilog.Context.LogContext.PushProperty("ApplicationSessionId", ApplicationSessionId);
                using var __ = Serilog.Context.LogContext.PushProperty("XCorrelationId", request.XCorrelationId);
                using var ___ = Serilog.Context.LogContext.PushProperty("LockId", request.LockId);
                using var ____ = Serilog.Context.LogContext.PushProperty("LockName", request.Data?.ToString());
                using var _____ = Serilog.Context.LogContext.PushProperty("SessionId", request.SessionId);
                using var ______ = Serilog.Context.LogContext.PushProperty("LockRequestType", request.RequestType);
                _logger.Warning("Slow lock request Total: {RequestElapsed} Request: {RequestTime} Connection: {ConnectionTime} Status: {Status} Pressure: {Pressure} Connections: {NumberOfTcpConnections}",
                    sw.Elapsed,
                    requestTime,
                    connectionTime,
                    tcpResponse?.Status ?? ResponseStatus.None,
                    ConnectionPressure,
                    _connections.Count);
            }
        }
    }

    /// <summary>
    /// KeepAliveConnections is called before the || so it runs even when CheckConnections already
    /// did work. A true result shortens the loop's next wait.
    /// </summary>
    public async Task<bool> Tick(CancellationToken cancellationToken)
    {
        bool hasWork;
        using (Serilog.Context.LogContext.PushProperty("ApplicationSessionId", ApplicationSessionId))
        {
            hasWork = await CheckConnections(cancellationToken).ConfigureAwait(false);
            hasWork = KeepAliveConnections(cancellationToken) || hasWork;
        }

        CheckLongLocks();
        return hasWork;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// ConcurrentDictionary.Values is a snapshot taken at call time, so later pool changes don't
    /// show in it.
    /// </summary>
    public IReadOnlyCollection<TcpConnection> GetConnections()
    {
        return (IReadOnlyCollection<TcpConnection>)_connections.Values;
    }

    /// <summary>
    /// Each lock is warned about at most once per LongLockWaringTime, because Recheck is moved to
    /// now after each warning; the held-lock gauge is set to the total count.
    /// </summary>
    public void CheckLongLocks()
    {
        var now = DateTime.Now;
        var count = 0;
        foreach (var heldLock in _locks)
        {
            if (now - heldLock.Value.Recheck >= LongLockWaringTime)
            {
                _logger.Warning("Lock {LockName} has been held for {LockTime}", heldLock.ToString(), now - heldLock.Value.Timestamp);
                heldLock.Value.Recheck = now;
            }

            count++;
        }

        _tcpHeldLocks?.Set(count);
    }

    public bool IsHeldLocally(Guid lockId, string group)
    {
        return FindHeldLock(lockId, group) != null;
    }

    /// <summary>
    /// The signal is registered before the held check, so a release between the check and the wait
    /// is not missed. If the lock is not held, or disposal has begun, only this exact signal is
    /// removed and completed, which also releases anyone sharing it. Cancellation faults only the
    /// returned task.
    /// </summary>
    public Task WaitForLocalReleaseAsync(Guid lockId, string group, CancellationToken cancellationToken)
    {
        var key = (lockId, group);
        var releaseSignal = _localReleaseSignals.GetOrAdd(
            key,
            _ => new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously));

        if (_disposedValue || FindHeldLock(lockId, group) == null)
        {
            if (_localReleaseSignals.TryRemove(new KeyValuePair<(Guid LockId, string? Group), TaskCompletionSource>(key, releaseSignal)))
            {
                releaseSignal.TrySetResult();
            }

            return Task.CompletedTask;
        }

        return releaseSignal.Task.WaitAsync(cancellationToken);
    }

    /// <summary>
    /// The disposed flag is set first so new requests and GetTcpConnection stop handing out
    /// connections. Connections are disposed only after the loop has exited, so it can't use them
    /// meanwhile.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (_disposedValue)
        {
            return;
        }

        _disposedValue = true;
        _cancellationTokenSource.Cancel();
        // Keys is a snapshot, so SignalLocalRelease removing entries during this loop is fine.
        foreach (var releaseSignal in _localReleaseSignals.Keys)
        {
            SignalLocalRelease(releaseSignal.LockId, releaseSignal.Group);
        }

        while (_isAlive)
        {
            Thread.Sleep(1);
        }

        _task.GetAwaiter().GetResult();
        try
        {
            foreach (var connection in _connections.Values)
            {
                connection.Dispose();
            }

            _connections.Clear();
        }
        catch (Exception e)
        {
            _logger.Warning(e, "Error disposing TcpConnectionManager");
        }

        _cancellationTokenSource.Dispose();
    }

    /// <summary>
    /// Reports the 1st failure and then every 50th: 1, 50, 100 and so on.
    /// </summary>
    private static bool ShouldReportHandshakeFailure(long failures)
    {
        return failures == 1 || failures % 50 == 0;
    }

    /// <summary>
    /// Waits 100 ms after a tick that did work, otherwise up to 1 s in 100 ms steps, checking for
    /// cancellation between steps.
    /// </summary>
    private void WaitAfterTick(bool didWork, CancellationToken cancellationToken)
    {
        int wait = didWork ? 1 : 10;
        while (!cancellationToken.IsCancellationRequested)
        {
            Thread.Sleep(100);
            if (--wait <= 0)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Cancellation reports no work; any other error is logged and reported as work, so the next
    /// tick comes after the short wait.
    /// </summary>
    private async Task<bool> TcpConnectionManagerTickAsync(CancellationToken cancellationToken)
    {
        try
        {
            return await Tick(cancellationToken).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            if (e is TaskCanceledException or OperationCanceledException)
            {
                return false;
            }

            _logger.Error(e, "Outer: TcpConnectionManager");
            return true;
        }
    }

    /// <summary>
    /// Runs ticks until the token is cancelled; a cancellation exception that isn't shutdown just
    /// starts the next iteration.
    /// </summary>
    private async Task ProcessAsync(CancellationToken cancellationToken)
    {
        try
        {
            if (_willLogDebug)
            {
                _logger.Debug("Started Task LockManager TcpConnectionManager");
            }

            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    var hasWork = await TcpConnectionManagerTickAsync(cancellationToken).ConfigureAwait(false);
                    WaitAfterTick(hasWork, cancellationToken);
                }
                catch (Exception e)
                {
                    if (e is TaskCanceledException or OperationCanceledException)
                    {
                        if (cancellationToken.IsCancellationRequested)
                        {
                            return;
                        }
                        continue;
                    }

                    _logger.Error(e, "TcpConnectionManager");
                }
            }
        }
        finally
        {
            // In finally so that Dispose's spin on _isAlive ends however the loop exits.
            _isAlive = false;
            if (_willLogDebug)
            {
                _logger.Debug("Stopped Task LockManager TcpConnectionManager");
            }
        }
    }

    /// <summary>
    /// Exactly one branch runs per tick: fill up to the minimum, add one extra connection under
    /// high pressure, or drop one extra connection under low pressure.
    /// </summary>
    private async Task<bool> CheckConnections(CancellationToken cancellationToken)
    {
        var didWork = false;
        if (_disposedValue)
        {
            return didWork;
        }

        var count = 0;
        didWork = CheckDeadConnections(ref count);
        var pressure = Interlocked.Read(ref _connectionPressure);
        _pressure?.Set(pressure);
        if (count < _minConnections)
        {
            // Inside the backoff window nothing is attempted until _nextReconnectAttempt.
            if (DateTime.UtcNow < _nextReconnectAttempt)
            {
                return didWork;
            }

            var maxCreate = _reconnectDelay > TimeSpan.Zero ? 1 : _minConnections - count;  // when unreachable, only probe one connection per tick
            var connectTasks = new List<Task<bool>>();
            didWork = true;
            for (var i = 0; i < maxCreate; i++)
            {
                connectTasks.Add(CreateConnection(cancellationToken));
            }

            // Attempts run concurrently; a single success clears the backoff, and only a round
            // with no success extends it.
            var results = await Task.WhenAll(connectTasks).ConfigureAwait(false);
            if (results.Any(result => result))
            {
                _reconnectDelay = TimeSpan.Zero;
                _nextReconnectAttempt = DateTime.MinValue;
            }
            else
            {
                // Examples: zero becomes 500 ms, 500 ms becomes 1 s, and 8 s becomes 10 s because
                // doubling is capped at the maximum.
                _reconnectDelay = _reconnectDelay < _initialReconnectDelay
                    ? _initialReconnectDelay
                    : TimeSpan.FromTicks(Math.Min(_reconnectDelay.Ticks * 2, _maxReconnectDelay.Ticks));
                _nextReconnectAttempt = DateTime.UtcNow + _reconnectDelay;
                _logger.Warning("LockManager unreachable, next reconnect attempt in {ReconnectDelay}", _reconnectDelay);
            }
        }
        else if (pressure >= 1000 && _overConnections < _maxConnections)
        {
            _logger.Information("Creating Overconnection {OverConnectionCount}", _overConnections);
            didWork = true;
            await CreateConnection(cancellationToken).ConfigureAwait(false);
        }
        else if (_overConnections > 0 && pressure <= -1000)
        {
            _logger.Information("Deleting Overconnection {OverConnectionCount}", _overConnections);
            // Disconnects the last ready connection that can be checked out. The pressure is reset
            // either way, so another removal needs pressure to fall to -1000 again.
            _connections.Values.LastOrDefault(i => i.IsReady)?.Checkout()?.Disconnect();
            Interlocked.Exchange(ref _connectionPressure, 0);
        }


        return didWork;
    }

    /// <summary>
    /// Every connection is counted, dead ones included, and the count drops by one for each dead
    /// connection removed below, so the caller's count ends as the live count.
    /// </summary>
    private bool CheckDeadConnections(ref int count)
    {
        List<TcpConnection>? deadConnections = null;
        count = 0;
        long ping = 0;
        bool hasReservedConnection = false;
        foreach (var connection in _connections.Values)
        {
            if (!connection.IsConnected || connection.HasTimedOut())
            {
                deadConnections ??= new List<TcpConnection>();
                deadConnections.Add(connection);
            }
            else if (connection.ReservedForUnlock)
            {
                hasReservedConnection = true;
            }

            ping += connection.Ping;
            count++;
        }

        // With more than one connection, none reserved and positive pressure, one connection is
        // set aside for unlock, auth and ping requests, which ordinary requests then skip.
        if (count > 1 && !hasReservedConnection && Interlocked.Read(ref _connectionPressure) > 0)
        {
            _connections.Values.LastOrDefault()?.ReserveForUnlock();
        }

        // These flags and the gauges are computed from the count before dead connections are
        // subtracted.
        _hasConnection = count > 0;
        _overConnections = count - _minConnections;
        _hasCompleteConnection = _overConnections >= 0;
        _tcpConnectionsGauge?.Set(count);
        // Average ping across all connections, or 0 when the pool is empty.
        _ping?.Set(count > 0 ? ping / count : 0);
        if (deadConnections == null)
        {
            return false;
        }

        foreach (var deadConnection in deadConnections)
        {
            _connections.Remove(deadConnection.Id, out _);
            deadConnection.Dispose();
            _logger.Information("Disconnected LockManager TCP {TcpId} {NumberOfTcpConnections} Timeout: {TimedOut}", deadConnection.Id, --count, deadConnection.HasTimedOut());
        }

        return true;
    }

    /// <summary>
    /// A connection joins the pool only after it connects and the auth reply carries both PingTime
    /// and Timeout. Every failure path disposes it and returns false, and no exception escapes.
    /// </summary>
    private async Task<bool> CreateConnection(CancellationToken cancellationToken)
    {
        var tcpConnection = new TcpConnection(_lockmanagerSettings, _logger);
        _logger.Information("Connecting LockManager TCP {TcpId}", tcpConnection.Id);

        try
        {
            await tcpConnection.Connect(cancellationToken).ConfigureAwait(false);
            var response = await tcpConnection.DoRequest(TcpRequest.CreateAuthRequest(new ReceiveModelsAuth
            {
                ApplicationSessionId = ApplicationSessionId,
                Password = _lockmanagerSettings.Password,
                UserName = _lockmanagerSettings.UserName
            }), cancellationToken).ConfigureAwait(false);

            if (response.Status == ResponseStatus.Succeeded &&
                response.GetData<SendModelsAuth>() is { PingTime: not null, Timeout: not null } sendModelsAuth)
            {
                tcpConnection.SetAuthorized(sendModelsAuth.PingTime, sendModelsAuth.Timeout);
                _connections.TryAdd(tcpConnection.Id, tcpConnection);
                _logger.Information("Authorized LockManager TCP {TcpId} {NumberOfTcpConnections}", tcpConnection.Id, _connections.Count);
                ClearHandshakeFailures();
                // Pressure restarts at zero, so a further extra connection needs requests to miss
                // again.
                Interlocked.Exchange(ref _connectionPressure, 0);
                return true;
            }

            // A successful status without ping and timeout values counts as invalid authorization
            // and is logged at error level.
            if (response.Status == ResponseStatus.Succeeded)
            {
                var failures = CountHandshakeFailure();
                if (ShouldReportHandshakeFailure(failures))
                {
                    _logger.Error("Invalid authorization LockManager TCP {TcpId} {NumberOfTcpConnections} after {FailedHandshakeCount} attempts", tcpConnection.Id, _connections.Count, failures);
                }
                tcpConnection.Dispose();
            }
            else
            {
                var failures = CountHandshakeFailure();
                if (ShouldReportHandshakeFailure(failures))
                {
                    _logger.Warning("Handshake failed LockManager TCP {TcpId} {NumberOfTcpConnections} after {FailedHandshakeCount} attempts", tcpConnection.Id, _connections.Count, failures);
                }
                else if (_willLogDebug)
                {
                    _logger.Debug("Handshake failed LockManager TCP {TcpId} {NumberOfTcpConnections} after {FailedHandshakeCount} attempts", tcpConnection.Id, _connections.Count, failures);
                }
                tcpConnection.Dispose();
            }
        }
        catch
        {
            // Any exception, cancellation included, counts as a handshake failure and is not
            // rethrown.
            CountHandshakeFailure();
            _logger.Warning("Connection lost during authentication");
            tcpConnection.Dispose();
        }

        return false;
    }

    private long CountHandshakeFailure()
    {
        return Interlocked.Increment(ref _handshakeFailures);
    }

    private void ClearHandshakeFailures()
    {
        var failures = Interlocked.Exchange(ref _handshakeFailures, 0);
        if (failures > 0)
        {
            _logger.Information("Reconnected LockManager TCP after {FailedHandshakeCount} failed attempts", failures);
        }
    }

    /// <summary>
    /// Runs a ping round at most once per recheck interval and always reports no work.
    /// </summary>
    private bool KeepAliveConnections(CancellationToken cancellationToken)
    {
        var didWork = false;
        if (_keepAliveTimer.Elapsed < _longLastingCheckRecheckTime)
        {
            return didWork;
        }

        try
        {
            foreach (var connection in _connections.Values)
            {
                // Connections that CheckoutForPingTime does not hand out are skipped this round.
                TcpConnection? tcpConnection = connection.CheckoutForPingTime();
                if (tcpConnection == null)
                {
                    continue;
                }

                // Not awaited, so a slow ping doesn't hold up the loop; PingConnection handles its
                // own errors and check-in.
                _ = PingConnection(tcpConnection, cancellationToken);
            }
        }
        finally
        {
            _keepAliveTimer.Restart();
        }

        return didWork;
    }

    /// <summary>
    /// A failed status or an exception disconnects the connection, which CheckDeadConnections can
    /// then drop; the checkout is always returned in finally.
    /// </summary>
    private async Task PingConnection(TcpConnection tcpConnection, CancellationToken cancellationToken)
    {
        try
        {
            var pingResponse = await tcpConnection.DoRequest(TcpRequest.CreatePingRequest(), cancellationToken);
            if (pingResponse.Status != ResponseStatus.Succeeded)
            {
                _logger.Warning("LockManager TCP {TcpId} failed ping with status {ResponseStatus} disconnect", tcpConnection.Id, pingResponse.Status);
                tcpConnection.Disconnect();
            }
        }
        catch
        {
            _logger.Warning("LockManager TCP {TcpId} failed ping disconnect", tcpConnection.Id);
            tcpConnection.Disconnect();
        }
        finally
        {
            tcpConnection.Checkin();
        }
    }

    /// <summary>
    /// An empty pool sets pressure straight to 1000. Each ready connection tried lowers it by one
    /// (to no lower than 0 for unlock-type requests or a single connection, -1000 otherwise), and
    /// ending with none raises it by one. Example: pressure 0, first checkout null, second
    /// succeeds, giving -2.
    /// </summary>
    private TcpConnection? GetTcpConnection(bool isUnlockRequest)
    {
        if (_disposedValue)
        {
            return null;
        }

        TcpConnection? tcpConnection = null;
        // With pressure set to 1000 here, the increment below is skipped, so the value stays at
        // the cap.
        if (_connections.Count == 0)
        {
            Interlocked.Exchange(ref _connectionPressure, 1000);
        }
        else if (isUnlockRequest || _connections.Count == 1)
        {
            foreach (var connection in _connections)
            {
                if (!connection.Value.IsReady)
                {
                    continue;
                }

                if (Interlocked.Read(ref _connectionPressure) > 0)
                {
                    Interlocked.Decrement(ref _connectionPressure);
                }

                tcpConnection = connection.Value.Checkout();

                if (tcpConnection != null)
                {
                    break;
                }
            }
        }
        else
        {
            foreach (var connection in _connections.Values)
            {
                if (connection.ReservedForUnlock || !connection.IsReady)
                {
                    continue;
                }

                if (Interlocked.Read(ref _connectionPressure) > -1000)
                {
                    Interlocked.Decrement(ref _connectionPressure);
                }

                tcpConnection = connection.Checkout();

                if (tcpConnection != null)
                {
                    break;
                }
            }
        }

        if (tcpConnection == null && Interlocked.Read(ref _connectionPressure) < 1000)
        {
            Interlocked.Increment(ref _connectionPressure);
        }

        return tcpConnection;
    }

    /// <summary>
    /// Linear scan of held locks; the group must match exactly, so a different group means not
    /// held.
    /// </summary>
    private HeldLock? FindHeldLock(Guid lockId, string group)
    {
        foreach (var heldLock in _locks)
        {
            if (heldLock.Value.Id == lockId && heldLock.Value.Group == group)
            {
                return heldLock.Value;
            }
        }

        return null;
    }

    /// <summary>
    /// The signal is removed before completion, so waits that start later register a fresh source
    /// instead of finishing at once.
    /// </summary>
    private void SignalLocalRelease(Guid lockId, string? group)
    {
        var key = (lockId, group);
        if (_localReleaseSignals.TryRemove(key, out var releaseSignal))
        {
            releaseSignal.TrySetResult();
        }
    }
}
