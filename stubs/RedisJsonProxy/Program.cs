// Stand-in for the RedisJSON module (see README).
// Usage: RedisJsonProxy [listen port, default 6380] [redis port, default 6379]; both on 127.0.0.1.
using System.Net;
using RedisJsonProxy;

var listenPort = args.Length > 0 ? int.Parse(args[0]) : 6380;
var redisPort = args.Length > 1 ? int.Parse(args[1]) : 6379;
var server = new RedisJsonProxyServer(new IPEndPoint(IPAddress.Loopback, listenPort), new IPEndPoint(IPAddress.Loopback, redisPort)).Start();
Console.WriteLine($"RedisJSON proxy on 127.0.0.1:{server.Port} in front of 127.0.0.1:{redisPort}");
await Task.Delay(Timeout.Infinite);
