// Stand-in for the RedisJSON module (see README): a proxy on 127.0.0.1 in front of redis-server. Every command
// is passed on unchanged on the client's own upstream connection; the JSON.* commands are carried out here on
// documents kept as JSON text in the real Redis.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace RedisJsonProxy;

public sealed class RedisJsonProxyServer : IAsyncDisposable
{
    private readonly TcpListener _listener;
    private readonly IPEndPoint _upstream;
    private readonly CancellationTokenSource _stop = new();
    private Task? _accepting;

    public RedisJsonProxyServer(IPEndPoint listen, IPEndPoint upstream)
    {
        _listener = new TcpListener(listen);
        _upstream = upstream;
    }

    public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

    public RedisJsonProxyServer Start()
    {
        _listener.Start();
        _accepting = AcceptAsync();
        return this;
    }

    private async Task AcceptAsync()
    {
        while (!_stop.IsCancellationRequested)
        {
            TcpClient client;
            try
            {
                client = await _listener.AcceptTcpClientAsync(_stop.Token);
            }
            catch (OperationCanceledException)
            {
                return;
            }

            _ = Task.Run(() => Serve(client));
        }
    }

    private void Serve(TcpClient client)
    {
        using var _ = client;
        using var upstream = new TcpClient();
        TcpClient? jsonUpstream = null;
        try
        {
            upstream.Connect(_upstream);
            var clientStream = new RespStream(client.GetStream());
            var redis = new RespStream(upstream.GetStream());
            RespStream? json = null;
            string? database = null;
            while (true)
            {
                using var raw = new MemoryStream();
                if (clientStream.Read(raw) is not object?[] request || request.Length == 0) continue;
                var args = request.Select(a => a is byte[] b ? Encoding.UTF8.GetString(b) : "").ToList();
                var command = args[0].ToUpperInvariant();
                // JSON.* commands are answered here and run at once on a second upstream
                // connection, so inside MULTI they are not queued until EXEC, as they are when
                // Redis has the module loaded.
                if (command.StartsWith("JSON."))
                {
                    if (json == null)
                    {
                        jsonUpstream = new TcpClient();
                        jsonUpstream.Connect(_upstream);
                        json = new RespStream(jsonUpstream.GetStream());
                        // Only the database number is carried to the second connection; AUTH and
                        // other settings made on the client's connection are not, unlike Redis,
                        // where they also apply to JSON.* commands.
                        if (database != null) json.Call("SELECT", database);
                    }

                    clientStream.WriteRaw(RespStream.Encode(JsonCommands.Execute(json, args)));
                    clientStream.Flush();
                    continue;
                }

                if (command == "SELECT" && args.Count > 1)
                {
                    database = args[1];
                    json?.Call("SELECT", database);
                }

                redis.WriteRaw(raw.ToArray());
                redis.Flush();
                if (command is "SUBSCRIBE" or "PSUBSCRIBE" or "SSUBSCRIBE")
                {
                    // A subscribed connection is pushed to; from here both directions are copied as they are.
                    var toClient = upstream.GetStream().CopyToAsync(client.GetStream());
                    var toRedis = client.GetStream().CopyToAsync(upstream.GetStream());
                    Task.WaitAny(toClient, toRedis);
                    return;
                }

                clientStream.WriteRaw(redis.ReadRaw());
                clientStream.Flush();
            }
        }
        catch (Exception e) when (e is IOException or SocketException or EndOfStreamException or ObjectDisposedException)
        {
            // The client or Redis closed the connection.
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e);
        }
        finally
        {
            jsonUpstream?.Dispose();
        }
    }

    public async ValueTask DisposeAsync()
    {
        _stop.Cancel();
        _listener.Stop();
        if (_accepting != null) await _accepting;
    }
}
