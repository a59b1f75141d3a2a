// Stand-in for the lock-manager server, which is outside the tree. It speaks the protocol as the library's client
// (src/Lockmanager/Sdk/Tcp) speaks it and keeps real lock state:
// frame = int32 LE total length (header included), int32 command, 16-byte request id, 16-byte correlation id, body;
// commands Ping=0, Auth=1, Lock=2, Unlock=3, Get=4, Error=5, +1000 for a protobuf body (MessageData with a Fixed32
// length prefix). Auth comes first on each socket. A lock is held by the session id that took it, in its group, until
// that session unlocks it or the last connection of the application that took it closes. Connections silent for
// longer than the timeout handed out at auth are closed.
using System.Net;
using System.Net.Sockets;
using ProtoBuf;
using Weltetor.Wildcat.Shared.Lockmanager.Sdk.Models;
using Weltetor.Wildcat.Shared.Lockmanager.Sdk.Tcp;

namespace Weltetor.Wildcat.Stubs.LockManagerServer;

public sealed class LockManagerServer : IAsyncDisposable
{
    private const int HeaderLength = 40;
    private const int ProtoOffset = 1000;

    private readonly TcpListener _listener;
    private readonly string _userName;
    private readonly string _password;
    private readonly TimeSpan _pingTime;
    private readonly TimeSpan _timeout;
    private readonly CancellationTokenSource _stop = new();
    private readonly object _sync = new();
    private readonly Dictionary<(string Group, Guid Id), (SendModelsLock Lock, Guid Application)> _locks = new();
    private readonly Dictionary<Guid, int> _applicationConnections = new();
    private readonly List<Task> _clients = new();
    private Task? _acceptLoop;

    public LockManagerServer(IPAddress address, int port, string userName, string password, TimeSpan? pingTime = null, TimeSpan? timeout = null)
    {
        _listener = new TcpListener(address, port);
        _userName = userName;
        _password = password;
        _pingTime = pingTime ?? TimeSpan.FromSeconds(2);
        _timeout = timeout ?? TimeSpan.FromSeconds(10);
    }

    public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

    public void Start()
    {
        _listener.Start();
        _acceptLoop = AcceptAsync();
    }

    public async ValueTask DisposeAsync()
    {
        _stop.Cancel();
        _listener.Stop();
        if (_acceptLoop != null)
            await _acceptLoop.ConfigureAwait(false);
        Task[] clients;
        lock (_sync)
            clients = _clients.ToArray();
        await Task.WhenAll(clients).ConfigureAwait(false);
    }

    private async Task AcceptAsync()
    {
        while (!_stop.IsCancellationRequested)
        {
            TcpClient client;
            try
            {
                client = await _listener.AcceptTcpClientAsync(_stop.Token).ConfigureAwait(false);
            }
            catch (Exception e) when (e is OperationCanceledException or SocketException or ObjectDisposedException)
            {
                return;
            }

            lock (_sync)
            {
                _clients.RemoveAll(t => t.IsCompleted);
                _clients.Add(ServeAsync(client));
            }
        }
    }

    private async Task ServeAsync(TcpClient client)
    {
        Guid? application = null;
        try
        {
            using var _ = client;
            var stream = client.GetStream();
            while (true)
            {
                using var idle = CancellationTokenSource.CreateLinkedTokenSource(_stop.Token);
                idle.CancelAfter(_timeout);
                var header = new byte[4];
                await stream.ReadExactlyAsync(header, idle.Token).ConfigureAwait(false);
                var length = BitConverter.ToInt32(header, 0);
                if (length < HeaderLength || length > 1_000_000)
                    return;
                var frame = new byte[length];
                header.CopyTo(frame, 0);
                await stream.ReadExactlyAsync(frame.AsMemory(4), idle.Token).ConfigureAwait(false);

                var command = BitConverter.ToInt32(frame, 4);
                var id = new Guid(frame.AsSpan(8, 16));
                var correlationId = new Guid(frame.AsSpan(24, 16));
                MessageData? request = null;
                if (command >= ProtoOffset && length > HeaderLength)
                    request = Serializer.DeserializeWithLengthPrefix<MessageData>(new MemoryStream(frame, HeaderLength, length - HeaderLength), PrefixStyle.Fixed32);

                var (replyCommand, reply, close) = Handle(command, request, ref application);
                await stream.WriteAsync(Frame(replyCommand, id, correlationId, reply), _stop.Token).ConfigureAwait(false);
                if (close)
                    return;
            }
        }
        catch (Exception e) when (e is IOException or OperationCanceledException or SocketException or EndOfStreamException or ObjectDisposedException)
        {
        }
        finally
        {
            if (application != null)
                Disconnected(application.Value);
        }
    }

    private (int Command, MessageData? Reply, bool Close) Handle(int command, MessageData? request, ref Guid? application)
    {
        if (command < ProtoOffset)
            return Error("NotSupportedException", "Only protobuf bodies (command + 1000) are served.");

        switch (command - ProtoOffset)
        {
            case 0: // Ping
                return (ProtoOffset, null, false);
            case 1: // Auth
                var auth = request?.ReceiveModelsAuth;
                if (auth == null || auth.UserName != _userName || auth.Password != _password)
                {
                    var refused = Error("UnauthorizedAccessException", "Invalid user name or password.");
                    return (refused.Command, refused.Reply, true);
                }

                if (application == null)
                {
                    application = auth.ApplicationSessionId;
                    lock (_sync)
                        _applicationConnections[auth.ApplicationSessionId] = _applicationConnections.GetValueOrDefault(auth.ApplicationSessionId) + 1;
                }

                return (ProtoOffset + 1, new MessageData { SendModelsAuth = new SendModelsAuth { PingTime = _pingTime, Timeout = _timeout } }, false);
        }

        if (application == null)
            return Error("UnauthorizedAccessException", "Authenticate first.");

        switch (command - ProtoOffset)
        {
            case 2 when request?.ReceiveModelsLock is { } receive:
                if (receive.Id == Guid.Empty || receive.SessionId is null || receive.SessionId == Guid.Empty)
                    return Error("ArgumentException", "A lock needs a lock id and a session id.");
                return (ProtoOffset + 2, new MessageData { SendModelsLock = TakeLock(receive, application.Value) }, false);
            case 3 when request?.ReceiveModelsUnlock is { } unlock:
                return (ProtoOffset + 3, new MessageData { SendModelsUnlock = Release(unlock) }, false);
            case 4 when request?.ReceiveModelsGet is { } get:
                return (ProtoOffset + 4, new MessageData { SendModelsGet = Holder(get) }, false);
            default:
                return Error("NotSupportedException", $"Command {command} without its body is not served.");
        }
    }

    private SendModelsLock TakeLock(ReceiveModelsLock receive, Guid application)
    {
        var key = (receive.Group ?? string.Empty, receive.Id);
        lock (_sync)
        {
            if (_locks.TryGetValue(key, out var held) && held.Lock.SessionId != receive.SessionId)
                return new SendModelsLock { Id = receive.Id, Group = receive.Group, Name = receive.Name };

            var taken = new SendModelsLock
            {
                Id = receive.Id, SessionId = receive.SessionId, Group = receive.Group,
                Name = receive.Name, Reason = receive.Reason, Caller = receive.Caller
            };
            _locks[key] = (taken, application);
            return taken;
        }
    }

    private SendModelsUnlock Release(ReceiveModelsUnlock unlock)
    {
        var key = (unlock.Group ?? string.Empty, unlock.LockId);
        lock (_sync)
        {
            var ok = _locks.TryGetValue(key, out var held) && held.Lock.SessionId == unlock.SessionId && _locks.Remove(key);
            return new SendModelsUnlock { LockId = unlock.LockId, Ok = ok };
        }
    }

    private SendModelsGet Holder(ReceiveModelsGet get)
    {
        lock (_sync)
        {
            return _locks.TryGetValue((get.Group ?? string.Empty, get.LockId), out var held)
                ? new SendModelsGet { SessionId = held.Lock.SessionId, Reason = held.Lock.Reason, Caller = held.Lock.Caller }
                : new SendModelsGet();
        }
    }

    // The locks of an application go when its last connection closes.
    private void Disconnected(Guid application)
    {
        lock (_sync)
        {
            var left = _applicationConnections.GetValueOrDefault(application) - 1;
            if (left > 0)
            {
                _applicationConnections[application] = left;
                return;
            }

            _applicationConnections.Remove(application);
            foreach (var key in _locks.Where(l => l.Value.Application == application).Select(l => l.Key).ToList())
                _locks.Remove(key);
        }
    }

    private static (int Command, MessageData? Reply, bool Close) Error(string exception, string message)
        => (ProtoOffset + 5, new MessageData { Error = new Error { Exception = exception, Type = exception, Message = message } }, false);

    private static byte[] Frame(int command, Guid id, Guid correlationId, MessageData? body)
    {
        using var buffer = new MemoryStream();
        buffer.Write(new byte[4]);
        buffer.Write(BitConverter.GetBytes(command));
        buffer.Write(id.ToByteArray());
        buffer.Write(correlationId.ToByteArray());
        if (body != null)
            Serializer.SerializeWithLengthPrefix(buffer, body, PrefixStyle.Fixed32);
        var frame = buffer.ToArray();
        BitConverter.GetBytes(frame.Length).CopyTo(frame, 0);
        return frame;
    }
}
