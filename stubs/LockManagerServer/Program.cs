// Stand-in for the lock-manager server, which is outside the tree: starts LockManagerServer and runs until stopped.
// Port: first argument or --port N, else LOCKMANAGER_PORT, else 5701. Credentials: LOCKMANAGER_USER and
// LOCKMANAGER_PASSWORD (default sample/sample, as in examples/SampleService/appsettings.json).
// (A class of its own, not top-level statements: those make a public global Program that clashes with the sample's.)
using System.Net;

namespace Weltetor.Wildcat.Stubs.LockManagerServer;

internal static class Program
{
    private static async Task Main(string[] args)
    {
        var portText = args.SkipWhile(a => a == "--port").FirstOrDefault() ?? Environment.GetEnvironmentVariable("LOCKMANAGER_PORT");
        var port = int.TryParse(portText, out var p) ? p : 5701;
        var server = new LockManagerServer(IPAddress.Loopback, port,
            Environment.GetEnvironmentVariable("LOCKMANAGER_USER") ?? "sample",
            Environment.GetEnvironmentVariable("LOCKMANAGER_PASSWORD") ?? "sample");
        server.Start();
        Console.WriteLine($"Lock manager stand-in listening on 127.0.0.1:{server.Port}");

        var stop = new TaskCompletionSource();
        Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.TrySetResult(); };
        AppDomain.CurrentDomain.ProcessExit += (_, _) => stop.TrySetResult();
        await stop.Task;
        await server.DisposeAsync();
    }
}
