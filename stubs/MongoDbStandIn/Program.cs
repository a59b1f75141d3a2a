// Stands in for a MongoDB server: starts the in-memory wire-protocol server on 127.0.0.1 (port 27018, or the first argument).
using Weltetor.Wildcat.Stubs.MongoDbStandIn;

var port = args.Length > 0 ? int.Parse(args[0]) : 27018;
using var server = new MongoDbStandInServer();
server.Start(port);
Console.WriteLine($"MongoDB stand-in listening on 127.0.0.1:{server.Port}");
var stop = new TaskCompletionSource();
Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.TrySetResult(); };
AppDomain.CurrentDomain.ProcessExit += (_, _) => stop.TrySetResult();
await stop.Task;
