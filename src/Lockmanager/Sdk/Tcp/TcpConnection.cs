/*
 * Wraps one TCP client connection to the lock service, plus the state a pool needs to hand it out
 * to one user at a time. Checkout and CheckoutForPingTime set a flag under a lock and Checkin
 * clears it; IsReady (not disposed, not checked out, socket connected) gates both checkouts.
 * DoRequest sends a framed request and reads one length-prefixed reply, refreshing the
 * last-message time and Ping on success. HasTimedOut and CheckoutForPingTime compare the time
 * since that reply against limits that SetAuthorized may replace. Disconnect and Dispose cancel
 * the shared token source, which ends any request in flight.
 */
using System.Diagnostics;
using System.Net.Sockets;

using Serilog;

namespace Weltetor.Wildcat.Shared.Lockmanager.Sdk.Tcp
{
    public class TcpConnection : IDisposable, IEquatable<TcpConnection>
    {
        /// <summary>
        /// Cancelled by Disconnect and Dispose and linked into every DoRequest, so after either
        /// call any pending or later request ends with OperationCanceledException.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;
        private readonly object _syncRoot = new();
        private readonly ILockmanagerSettings _lockServiceConnectionInfo;
        private readonly TcpClient _tcpClient;
        private readonly Guid _id;
        private readonly ILogger _logger;
        private DateTime _lastMessageReceived;
        private bool _disposedValue;
        /// <summary>
        /// Four-byte header buffer reused by every DoRequest on this instance, so overlapping
        /// requests on one connection would peek into the same array.
        /// </summary>
        private byte[] _raw;
        /// <summary>
        /// Defaults to one minute until SetAuthorized supplies both values; the ping time stays
        /// zero until then.
        /// </summary>
        private TimeSpan _timeout;
        private TimeSpan _pingTime;
        /// <summary>
        /// Volatile so that Checkin, which clears it without the lock, is seen by the checkout
        /// methods on other threads.
        /// </summary>
        private volatile bool _isCheckedOut;

        public TcpConnection(ILockmanagerSettings lockServiceConnectionInfo, ILogger logger)
        {
            _cancellationTokenSource = new CancellationTokenSource();
            _timeout = TimeSpan.FromMinutes(1);
            _id = Guid.NewGuid();
            _raw = new byte[4];
            _lockServiceConnectionInfo = lockServiceConnectionInfo;
            _tcpClient = new TcpClient();
            _lastMessageReceived = DateTime.Now;
            _isCheckedOut = false;
            ReservedForUnlock = false;
            _logger = logger;
        }

        public Guid Id { get { return _id; } }

        public bool IsConnected
        {
            get
            {
                return _tcpClient.Connected;
            }
        }

        public bool IsCheckedOut
        {
            get
            {
                return _isCheckedOut;
            }
        }

        public bool IsReady
        {
            get
            {
                return !_disposedValue && !IsCheckedOut && IsConnected;
            }
        }

        public bool ReservedForUnlock { get; private set; }

        public TimeSpan SinceLastMessage
        {
            get
            {
                return DateTime.Now - _lastMessageReceived;
            }
        }

        public long Ping { get; private set; }

        public static bool operator ==(TcpConnection left, TcpConnection right)
        {
            return EqualityComparer<TcpConnection>.Default.Equals(left, right);
        }

        public static bool operator !=(TcpConnection left, TcpConnection right)
        {
            return !(left == right);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Equality rests only on the Guid made in the constructor, and each instance gets its own,
        /// so in practice two references compare equal only when they are the same object.
        /// </summary>
        public override bool Equals(object? obj)
        {
            return Equals(obj as TcpConnection);
        }

        public bool Equals(TcpConnection? other)
        {
            return other != null && _id.Equals(other._id);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(_id);
        }

        internal void ReserveForUnlock()
        {
            ReservedForUnlock = true;
        }

        internal async Task<TcpResponse> DoRequest(TcpRequest tcpRequest, CancellationToken cancellationToken)
        {
            using CancellationTokenSource timeoutSource = new(TimeSpan.FromMinutes(1));
            using CancellationTokenSource linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, _cancellationTokenSource.Token, timeoutSource.Token);
            try
            {
                cancellationToken = linkedTokenSource.Token;
                var ping = Stopwatch.StartNew();

                if (!await SendMessage(tcpRequest.GetTcpMessage(), linkedTokenSource.Token).ConfigureAwait(false))
                {
                    return new TcpResponse(tcpRequest).UpdateStatus(ResponseStatus.Failed, null);
                }

                for (int i = 0; i < _raw.Length; i++)
                {
                    _raw[0] = 0;
                }

                // Peeks without consuming until all four header bytes have arrived, polling every
                // millisecond; the header stays in the socket buffer.
                while (_tcpClient.Connected && await _tcpClient.Client.ReceiveAsync(_raw, SocketFlags.Peek, linkedTokenSource.Token).ConfigureAwait(false) != _raw.Length)
                {
                    await Task.Delay(1, linkedTokenSource.Token).ConfigureAwait(false);
                }

                linkedTokenSource.Token.ThrowIfCancellationRequested();

                // The header is read as a little- or big-endian Int32 according to the machine's
                // byte order, as BitConverter does.
                var (isValid, length) = (BitConverter.ToInt32(_raw, 0), 0);

                // Accepts frame lengths from 8 to 1,000,000 bytes; any other value closes the
                // socket and fails the request instead of allocating.
                if ((isValid > 1000000) || (isValid < 8))
                {
                    _tcpClient.Close();
                    return new TcpResponse(tcpRequest).UpdateStatus(ResponseStatus.Failed, null);
                }

                length = isValid;

                // Available still counts the peeked header, so this waits until the whole frame is
                // buffered, including those four bytes.
                while (_tcpClient.Available < length)
                {
                    await Task.Delay(1, linkedTokenSource.Token).ConfigureAwait(false);
                }

                byte[] raw = new byte[length];

                // Because the header was only peeked, this read starts at the header itself: a
                // length of 20 reads the 4 header bytes and 16 payload bytes, and TcpMessage
                // receives all 20.
                var read = await _tcpClient.GetStream().ReadAsync(raw, 0, length, linkedTokenSource.Token).ConfigureAwait(false);

                if (read != length)
                {
                    _tcpClient.Close();
                    return new TcpResponse(tcpRequest).UpdateStatus(ResponseStatus.Failed, null);
                }

                _lastMessageReceived = DateTime.Now;
                // Milliseconds from just before sending until the whole reply was read.
                Ping = ping.ElapsedMilliseconds;
                return new TcpResponse(tcpRequest).UpdateStatus(ResponseStatus.Succeeded, new TcpMessage(raw));
            }
            catch (OperationCanceledException)
            {
                // Only the one-minute limit is turned into a failed response with the socket
                // closed; cancellation by the caller or by Disconnect is rethrown.
                if (timeoutSource.IsCancellationRequested)
                {
                    _logger.Error("Stale connection timed out.");
                    _tcpClient.Close();
                    return new TcpResponse(tcpRequest).UpdateStatus(ResponseStatus.Failed, null);
                }
                throw;
            }
        }

        internal bool HasTimedOut()
        {
            // For example, with the default one-minute timeout, 61 seconds without a successful
            // reply makes this true; the clock starts at construction.
            return SinceLastMessage > _timeout;
        }

        internal void SetAuthorized(TimeSpan? pingTime, TimeSpan? timeout)
        {
            // Both values must be present; if either is null, neither field changes.
            if (pingTime is not null && timeout is not null)
            {
                _pingTime = (TimeSpan)pingTime;
                _timeout = (TimeSpan)timeout;
            }
        }

        internal async Task Connect(CancellationToken cancellationToken)
        {
            try
            {
                await _tcpClient.ConnectAsync(_lockServiceConnectionInfo.Address, _lockServiceConnectionInfo.Port, cancellationToken);
            }
            catch (SocketException)
            {
                // A failed connect also cancels the shared token source, so this instance stays
                // unusable even if the socket is later connected.
                Disconnect();
            }
        }

        internal TcpConnection Disconnect()
        {
            if (!_cancellationTokenSource.IsCancellationRequested)
            {
                _cancellationTokenSource.Cancel();
            }

            if (_tcpClient.Connected)
            {
                _tcpClient.Close();
            }

            // Returns the same instance so callers can chain after disconnecting.
            return this;
        }

        internal void Checkin()
        {
            _isCheckedOut = false;
        }

        internal TcpConnection? Checkout()
        {
            // IsReady is checked without the lock, so the flag is tested again inside it; of two
            // callers passing that check, only the first to take the lock gets the connection.
            if (IsReady)
            {
                lock (_syncRoot)
                {
                    if (_isCheckedOut)
                    {
                        return null;
                    }

                    _isCheckedOut = true;
                }

                return this;
            }

            return null;
        }

        /// <summary>
        /// Find a connection that can be pinged
        /// </summary>
        /// <returns>This connection if it is ready and due for a ping; otherwise null</returns>
        internal TcpConnection? CheckoutForPingTime()
        {
            // Before SetAuthorized sets a ping time it is zero, so any ready connection counts as
            // due.
            if (SinceLastMessage >= _pingTime)
            {
                if (IsReady)
                {
                    lock (_syncRoot)
                    {
                        if (_isCheckedOut)
                        {
                            return null;
                        }

                        _isCheckedOut = true;
                    }

                    return this;
                }
                return null;
            }

            return null;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                try
                {
                    // Errors from Close are ignored so that Dispose still releases the client and
                    // token source.
                    _tcpClient.Close();
                }
                catch
                {
                    ;
                }
                _tcpClient.Dispose();
                _disposedValue = true;

                if (!_cancellationTokenSource.IsCancellationRequested)
                {
                    _cancellationTokenSource.Cancel();
                }

                _cancellationTokenSource.Dispose();
            }
        }

        private async Task<bool> SendMessage(TcpMessage msg, CancellationToken cancellationToken)
        {
            // Returns false without sending when the socket is not connected, which DoRequest
            // turns into a failed response.
            if (!_tcpClient.Connected)
            {
                return false;
            }

            using Stream stream = msg.GetRaw();

            await stream.CopyToAsync(_tcpClient.GetStream(), cancellationToken).ConfigureAwait(false);

            return true;
        }
    }
}
