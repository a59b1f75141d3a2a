// Stands in for a MongoDB server (a one-member replica set, so that sessions, transactions and change streams
// work): the wire protocol (OP_MSG, and OP_QUERY for the legacy handshake) on 127.0.0.1, databases, collections,
// views and indexes held in memory.
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using System.Text;
using MongoDB.Bson;
using MongoDB.Bson.IO;
using MongoDB.Bson.Serialization;

namespace Weltetor.Wildcat.Stubs.MongoDbStandIn;

/// <summary>
/// Answers MongoDB wire-protocol commands from in-memory databases on the loopback interface,
/// acting as a one-member replica set so that drivers allow sessions, transactions and change
/// streams. Each connection is served on its own task, and every command runs under one lock except
/// a change-stream getMore, which waits outside it. Unlike a real server, it keeps nothing on disk,
/// never enforces validators or capped sizes, never times out sessions or transactions, and returns
/// every query result in a single first batch.
/// </summary>
public sealed class MongoDbStandInServer : IDisposable
{
    private readonly object _lock = new();
    private readonly Dictionary<string, Dictionary<string, Collection>> _databases = new();
    /// <summary>
    /// Sessions stay here until endSessions or killSessions names them. They never expire, although
    /// hello reports a 30-minute timeout; MongoDB reaps idle sessions after that time.
    /// </summary>
    private readonly Dictionary<string, Session> _sessions = new();
    private readonly Dictionary<string, Transaction> _documentLocks = new();
    private readonly Dictionary<long, ChangeStream> _changeStreams = new();
    private readonly ObjectId _electionId = ObjectId.GenerateNewId();
    private TcpListener _listener;
    private CancellationTokenSource _stopping;
    private long _version;
    private long _nextCursorId;
    private int _nextConnectionId;
    private int _clusterIncrement;
    private long _eventNumber;

    public int Port { get; private set; }

    /// <summary>Starts listening on 127.0.0.1 at the given port (0 picks a free one, see <see cref="Port"/>).</summary>
    public void Start(int port = 27018)
    {
        _stopping = new CancellationTokenSource();
        _listener = new TcpListener(IPAddress.Loopback, port);
        _listener.Start();
        Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
        _ = AcceptAsync(_stopping.Token);
    }

    public void Stop()
    {
        _stopping?.Cancel();
        _listener?.Stop();
        lock (_lock)
        {
            foreach (var stream in _changeStreams.Values)
            {
                stream.Signal.Release();
            }
        }
    }

    public void Dispose() => Stop();

    private async Task AcceptAsync(CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            TcpClient client;
            try
            {
                client = await _listener.AcceptTcpClientAsync(cancellationToken);
            }
            catch (Exception)
            {
                return;
            }

            _ = ServeAsync(client, Interlocked.Increment(ref _nextConnectionId), cancellationToken);
        }
    }

    private async Task ServeAsync(TcpClient client, int connectionId, CancellationToken cancellationToken)
    {
        using var _ = client;
        client.NoDelay = true;
        var stream = client.GetStream();
        var header = new byte[16];
        try
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                await stream.ReadExactlyAsync(header, cancellationToken);
                var length = BinaryPrimitives.ReadInt32LittleEndian(header);
                var requestId = BinaryPrimitives.ReadInt32LittleEndian(header.AsSpan(4));
                var opCode = BinaryPrimitives.ReadInt32LittleEndian(header.AsSpan(12));
                var body = new byte[length - 16];
                await stream.ReadExactlyAsync(body, cancellationToken);

                // When flag bit 0 is set, the trailing 4-byte checksum is cut off and never
                // checked. A MongoDB server verifies the checksum and rejects a message whose
                // checksum is wrong.
                if (opCode == 2013)
                {
                    var flags = BinaryPrimitives.ReadUInt32LittleEndian(body);
                    var command = ReadMessage(body, (flags & 1) != 0 ? body.Length - 4 : body.Length);
                    var reply = await RunAsync(command, connectionId, cancellationToken);
                    if ((flags & 2) == 0)
                    {
                        await WriteAsync(stream, requestId, 2013, [0, 0, 0, 0, 0, .. reply.ToBson()], cancellationToken);
                    }
                }
                else if (opCode == 2004)
                {
                    var position = 4;
                    var end = Array.IndexOf(body, (byte)0, position);
                    var ns = Encoding.UTF8.GetString(body, position, end - position);
                    position = end + 1 + 8;
                    var query = BsonSerializer.Deserialize<BsonDocument>(body.AsSpan(position, BinaryPrimitives.ReadInt32LittleEndian(body.AsSpan(position))).ToArray());
                    if (query.TryGetValue("$query", out var inner))
                    {
                        query = inner.AsBsonDocument;
                    }

                    query["$db"] = ns.Split('.')[0];
                    var reply = await RunAsync(query, connectionId, cancellationToken);
                    var replyBody = new byte[20];
                    BinaryPrimitives.WriteInt32LittleEndian(replyBody.AsSpan(16), 1);
                    await WriteAsync(stream, requestId, 1, [.. replyBody, .. reply.ToBson()], cancellationToken);
                }
                else
                {
                    return;
                }
            }
        }
        catch (Exception)
        {
            // The client went away.
        }
    }

    private static async Task WriteAsync(NetworkStream stream, int responseTo, int opCode, byte[] body, CancellationToken cancellationToken)
    {
        var message = new byte[16 + body.Length];
        BinaryPrimitives.WriteInt32LittleEndian(message, message.Length);
        BinaryPrimitives.WriteInt32LittleEndian(message.AsSpan(4), Random.Shared.Next());
        BinaryPrimitives.WriteInt32LittleEndian(message.AsSpan(8), responseTo);
        BinaryPrimitives.WriteInt32LittleEndian(message.AsSpan(12), opCode);
        body.CopyTo(message, 16);
        await stream.WriteAsync(message, cancellationToken);
    }

    /// <summary>An OP_MSG's body section, with its document sequences added as arrays.</summary>
    private static BsonDocument ReadMessage(byte[] body, int end)
    {
        BsonDocument command = null;
        var sequences = new List<(string, BsonArray)>();
        var position = 4;
        while (position < end)
        {
            var kind = body[position++];
            if (kind == 0)
            {
                var size = BinaryPrimitives.ReadInt32LittleEndian(body.AsSpan(position));
                command = BsonSerializer.Deserialize<BsonDocument>(body.AsSpan(position, size).ToArray());
                position += size;
            }
            else
            {
                var size = BinaryPrimitives.ReadInt32LittleEndian(body.AsSpan(position));
                var sectionEnd = position + size;
                var nameEnd = Array.IndexOf(body, (byte)0, position + 4);
                var name = Encoding.UTF8.GetString(body, position + 4, nameEnd - position - 4);
                var documents = new BsonArray();
                for (position = nameEnd + 1; position < sectionEnd;)
                {
                    var documentSize = BinaryPrimitives.ReadInt32LittleEndian(body.AsSpan(position));
                    documents.Add(BsonSerializer.Deserialize<BsonDocument>(body.AsSpan(position, documentSize).ToArray()));
                    position += documentSize;
                }

                sequences.Add((name, documents));
            }
        }

        foreach (var (name, documents) in sequences)
        {
            command[name] = documents;
        }

        return command;
    }

    private async Task<BsonDocument> RunAsync(BsonDocument command, int connectionId, CancellationToken cancellationToken)
    {
        var name = command.GetElement(0).Name;
        try
        {
            bool changeStream;
            lock (_lock)
            {
                changeStream = name == "getMore" && _changeStreams.ContainsKey(command[0].ToInt64());
            }

            if (changeStream)
            {
                return await ChangeStreamGetMoreAsync(command, cancellationToken);
            }

            lock (_lock)
            {
                var context = new Context(this, command, connectionId);
                return Execute(name, command, context);
            }
        }
        catch (MongoStandInException ex)
        {
            var error = new BsonDocument { { "ok", 0.0 }, { "errmsg", ex.Message }, { "code", ex.Code }, { "codeName", ex.CodeName } };
            if (ex.Code is 112 or 251)
            {
                error["errorLabels"] = new BsonArray { "TransientTransactionError" };
            }

            return error;
        }
        catch (Exception ex)
        {
            return new BsonDocument { { "ok", 0.0 }, { "errmsg", ex.Message }, { "code", 8000 }, { "codeName", "InternalError" } };
        }
    }

    /// <summary>The request's database, session and transaction.</summary>
    private sealed class Context
    {
        public Context(MongoDbStandInServer server, BsonDocument command, int connectionId)
        {
            Database = command.GetValue("$db", "admin").AsString;
            ConnectionId = connectionId;
            if (command.TryGetValue("lsid", out var lsid))
            {
                var key = Bson.Key(lsid["id"]);
                if (!server._sessions.TryGetValue(key, out var session))
                {
                    server._sessions[key] = session = new Session();
                }

                Session = session;
                if (command.TryGetValue("autocommit", out var autocommit) && !autocommit.ToBoolean())
                {
                    var txnNumber = command["txnNumber"].ToInt64();
                    if (command.GetValue("startTransaction", false).ToBoolean())
                    {
                        if (session.Transaction != null)
                        {
                            server.EndTransaction(session.Transaction, false);
                        }

                        // A transaction here lives until it is committed, aborted, replaced or hit
                        // by a write conflict. MongoDB aborts a transaction that outlives its
                        // lifetime limit, which is 60 seconds by default.
                        session.Transaction = new Transaction(txnNumber, server._version);
                    }

                    Transaction = session.Transaction;
                    if (Transaction == null || Transaction.Number != txnNumber)
                    {
                        var commitOrAbort = command.GetElement(0).Name is "commitTransaction" or "abortTransaction";
                        if (!(commitOrAbort && session.LastEnded == txnNumber))
                        {
                            throw new MongoStandInException(251, "NoSuchTransaction", $"Transaction with { "{" } txnNumber: {txnNumber} {"}"} has been aborted.");
                        }

                        Transaction = null;
                    }
                }
            }
        }

        public string Database { get; }
        public int ConnectionId { get; }
        public Session Session { get; }
        public Transaction Transaction { get; }
    }

    private sealed class Session
    {
        public Transaction Transaction { get; set; }
        public long LastEnded { get; set; } = -1;
    }

    /// <summary>A transaction's own copies of the collections it touched, and the documents it wrote.</summary>
    private sealed class Transaction(long number, long snapshot)
    {
        public long Number { get; } = number;
        public long Snapshot { get; } = snapshot;
        public Dictionary<string, List<BsonDocument>> Copies { get; } = new();
        public Dictionary<string, HashSet<string>> Written { get; } = new();
        public Dictionary<string, BsonValue> WrittenIds { get; } = new();
    }

    private sealed class Collection
    {
        public Collection(string name, BsonDocument options)
        {
            Name = name;
            Options = options;
            Indexes.Add(new BsonDocument { { "v", 2 }, { "key", new BsonDocument("_id", 1) }, { "name", "_id_" } });
        }

        public string Name { get; }
        public BsonDocument Options { get; }
        public Guid Uuid { get; } = Guid.NewGuid();
        public bool IsView => Options.Contains("viewOn");
        public List<BsonDocument> Documents { get; } = new();
        public List<BsonDocument> Indexes { get; } = new();
        public Dictionary<string, long> Versions { get; } = new();
    }

    private sealed class ChangeStream(string database, string collection)
    {
        public string Database { get; } = database;
        public string Collection { get; } = collection;
        public Queue<BsonDocument> Events { get; } = new();
        public SemaphoreSlim Signal { get; } = new(0);
        public BsonDocument ResumeToken { get; set; }
    }

    private BsonDocument Execute(string name, BsonDocument command, Context context)
    {
        var db = context.Database;
        switch (name)
        {
            case "hello": case "isMaster": case "ismaster":
                return Hello(name, context.ConnectionId);
            case "ping":
                return Ok();
            case "buildInfo": case "buildinfo":
                // The stub always reports version 7.0.0, whatever is asked. A real server reports
                // its own build.
                return Ok(new BsonDocument { { "version", "7.0.0" }, { "versionArray", new BsonArray { 7, 0, 0, 0 } }, { "maxBsonObjectSize", 16777216 } });
            // Both commands ignore their arguments and return only ok. MongoDB's getParameter
            // returns the requested values, and both commands reject unknown parameters.
            case "getParameter": case "setParameter":
                return Ok();
            case "endSessions": case "killSessions":
                foreach (var lsid in command[0].AsBsonArray)
                {
                    var key = Bson.Key(lsid["id"]);
                    if (_sessions.Remove(key, out var session) && session.Transaction != null)
                    {
                        EndTransaction(session.Transaction, false);
                    }
                }

                return Ok();
            case "commitTransaction": case "abortTransaction":
                if (context.Transaction != null)
                {
                    EndTransaction(context.Transaction, name == "commitTransaction");
                    context.Session.Transaction = null;
                    context.Session.LastEnded = context.Transaction.Number;
                }

                return Ok();
            case "listDatabases":
            {
                var names = _databases.Where(i => i.Value.Count > 0).Select(i => i.Key).ToList();
                // Each database gets the fixed sizeOnDisk 4096 and is never empty, so totalSize is
                // just 4096 times the count. MongoDB reports real sizes.
                var databases = new BsonArray(names.Select(i => new BsonDocument { { "name", i }, { "sizeOnDisk", 4096L }, { "empty", false } }));
                if (command.TryGetValue("filter", out var filter))
                {
                    databases = new BsonArray(databases.Where(i => Matcher.Matches(i.AsBsonDocument, filter.AsBsonDocument)));
                }

                return Ok(new BsonDocument { { "databases", databases }, { "totalSize", 4096L * databases.Count } });
            }
            case "dropDatabase":
                // Dropping a database or collection here emits no change events, and open change
                // streams keep running. MongoDB sends drop and invalidate events to the streams
                // that watch it.
                _databases.Remove(db);
                return Ok();
            case "create":
            {
                var collectionName = command[0].AsString;
                if (Database(db).ContainsKey(collectionName))
                {
                    throw new MongoStandInException(48, "NamespaceExists", $"Collection {db}.{collectionName} already exists.");
                }

                // Validator and capped options are stored only so that listCollections and collMod
                // can echo them. Inserts and updates never check them, unlike MongoDB. Any option
                // not named here, such as collation, is dropped.
                var options = new BsonDocument(command.Where(i => i.Name is "viewOn" or "pipeline" or "validator" or "validationLevel" or "validationAction" or "capped" or "size"));
                Database(db)[collectionName] = new Collection(collectionName, options);
                return Ok();
            }
            case "collMod":
            {
                var collection = Existing(db, command[0].AsString);
                foreach (var element in command.Where(i => i.Name is "validator" or "validationLevel" or "validationAction" or "viewOn" or "pipeline"))
                {
                    collection.Options[element.Name] = element.Value;
                }

                return Ok();
            }
            case "drop":
            {
                if (!Database(db).Remove(command[0].AsString))
                {
                    throw new MongoStandInException(26, "NamespaceNotFound", "ns not found");
                }

                // nIndexesWas is always 1, however many indexes the collection had.
                return Ok(new BsonDocument { { "ns", $"{db}.{command[0].AsString}" }, { "nIndexesWas", 1 } });
            }
            case "listCollections":
            {
                var nameOnly = command.GetValue("nameOnly", false).ToBoolean();
                var entries = Database(db).Values.Select(i => nameOnly
                    ? new BsonDocument { { "name", i.Name }, { "type", i.IsView ? "view" : "collection" } }
                    : new BsonDocument
                    {
                        { "name", i.Name },
                        { "type", i.IsView ? "view" : "collection" },
                        { "options", i.Options.DeepClone() },
                        { "info", i.IsView ? new BsonDocument("readOnly", true) : new BsonDocument { { "readOnly", false }, { "uuid", new BsonBinaryData(i.Uuid, GuidRepresentation.Standard) } } },
                    });
                if (command.TryGetValue("filter", out var filter))
                {
                    entries = entries.Where(i => Matcher.Matches(i, filter.AsBsonDocument));
                }

                return Cursor($"{db}.$cmd.listCollections", entries.ToList());
            }
            case "createIndexes":
            {
                var collection = Writable(db, command[0].AsString, out var created);
                var before = collection.Indexes.Count;
                foreach (var index in command["indexes"].AsBsonArray.Select(i => i.AsBsonDocument))
                {
                    // An index whose name already exists is skipped without comparing its key or
                    // options. MongoDB fails the command when a spec under that name differs.
                    if (collection.Indexes.Any(i => i["name"] == index["name"]))
                    {
                        continue;
                    }

                    var spec = new BsonDocument("v", 2);
                    spec.Merge(index);
                    if (spec.GetValue("unique", false).ToBoolean())
                    {
                        CheckUnique(collection.Documents, spec, null, null);
                    }

                    collection.Indexes.Add(spec);
                }

                return Ok(new BsonDocument { { "createdCollectionAutomatically", created }, { "numIndexesBefore", before }, { "numIndexesAfter", collection.Indexes.Count } });
            }
            case "listIndexes":
                return Cursor($"{db}.{command[0].AsString}", Existing(db, command[0].AsString).Indexes.ToList());
            case "dropIndexes":
            {
                var collection = Existing(db, command[0].AsString);
                var index = command["index"];
                var removed = collection.Indexes.RemoveAll(i => i["name"] != "_id_" && (index == "*" || i["name"] == index || (index is BsonDocument && i["key"] == index)));
                if (removed == 0)
                {
                    throw new MongoStandInException(27, "IndexNotFound", $"index not found with name [{index}]");
                }

                return Ok(new BsonDocument("nIndexesWas", collection.Indexes.Count + removed));
            }
            case "insert":
                return Insert(db, command, context);
            case "update":
                return Update(db, command, context);
            case "delete":
                return Delete(db, command, context);
            case "findAndModify": case "findandmodify":
                return FindAndModify(db, command, context);
            case "find":
            {
                var documents = Read(db, command[0].AsString, context).Where(i => Matcher.Matches(i, command.GetValue("filter", new BsonDocument()).AsBsonDocument));
                documents = Pipeline.Sort(documents, command.GetValue("sort", null)?.AsBsonDocument);
                documents = documents.Skip(command.GetValue("skip", 0).ToInt32());
                var limit = Math.Abs(command.GetValue("limit", 0).ToInt32());
                if (limit > 0)
                {
                    documents = documents.Take(limit);
                }

                if (command.TryGetValue("projection", out var projection) && projection.AsBsonDocument.ElementCount > 0)
                {
                    documents = documents.Select(i => Pipeline.Project(i, projection.AsBsonDocument));
                }

                return Cursor($"{db}.{command[0].AsString}", documents.ToList());
            }
            case "count":
            {
                var documents = Read(db, command[0].AsString, context).Where(i => Matcher.Matches(i, command.GetValue("query", new BsonDocument()).AsBsonDocument));
                documents = documents.Skip(command.GetValue("skip", 0).ToInt32());
                var limit = Math.Abs(command.GetValue("limit", 0).ToInt32());
                return Ok(new BsonDocument("n", limit > 0 ? documents.Take(limit).Count() : documents.Count()));
            }
            case "distinct":
            {
                var documents = Read(db, command[0].AsString, context).Where(i => Matcher.Matches(i, command.GetValue("query", new BsonDocument()).AsBsonDocument));
                var values = new BsonArray();
                foreach (var value in documents.SelectMany(i => Bson.Resolve(i, command["key"].AsString)).Where(i => i != null)
                             .SelectMany(i => i is BsonArray a ? a.ToList() : [i]).Where(value => !values.Any(v => Bson.Equal(v, value))))
                {
                    values.Add(value);
                }

                return Ok(new BsonDocument("values", values));
            }
            case "aggregate":
            {
                var stages = command["pipeline"].AsBsonArray;
                if (stages.Count > 0 && stages[0].AsBsonDocument.Contains("$changeStream"))
                {
                    return OpenChangeStream(db, command);
                }

                var source = command[0].IsString ? Read(db, command[0].AsString, context) : [];
                var result = Pipeline.Run(source, stages, i => Read(db, i, context));
                return Cursor($"{db}.{(command[0].IsString ? command[0].AsString : "$cmd.aggregate")}", result);
            }
            case "getMore":
                // The only live cursors are change streams, which RunAsync routes away before this
                // point. Every other getMore gets CursorNotFound, which is consistent with
                // Cursor's id 0.
                throw new MongoStandInException(43, "CursorNotFound", $"cursor id {command[0]} not found");
            case "killCursors":
            {
                var killed = new BsonArray();
                foreach (var id in command["cursors"].AsBsonArray)
                {
                    if (_changeStreams.Remove(id.ToInt64(), out var stream))
                    {
                        stream.Signal.Release();
                        killed.Add(id);
                    }
                }

                return Ok(new BsonDocument { { "cursorsKilled", killed }, { "cursorsNotFound", new BsonArray() }, { "cursorsAlive", new BsonArray() }, { "cursorsUnknown", new BsonArray() } });
            }
            default:
                throw new MongoStandInException(59, "CommandNotFound", $"no such command: '{name}'");
        }
    }

    private BsonDocument Hello(string name, int connectionId)
    {
        var me = $"127.0.0.1:{Port}";
        // The replica-set name rs0, the wire versions and the size limits are fixed values. The
        // single host is whatever port the listener was given.
        return Ok(new BsonDocument
        {
            { "helloOk", true },
            { name == "hello" ? "isWritablePrimary" : "ismaster", true },
            { "secondary", false },
            { "setName", "rs0" },
            { "setVersion", 1 },
            { "hosts", new BsonArray { me } },
            { "primary", me },
            { "me", me },
            { "electionId", _electionId },
            { "lastWrite", new BsonDocument { { "opTime", new BsonDocument { { "ts", ClusterTime() }, { "t", 1L } } }, { "lastWriteDate", DateTime.UtcNow } } },
            { "maxBsonObjectSize", 16777216 },
            { "maxMessageSizeBytes", 48000000 },
            { "maxWriteBatchSize", 100000 },
            { "localTime", DateTime.UtcNow },
            { "logicalSessionTimeoutMinutes", 30 },
            { "connectionId", connectionId },
            { "minWireVersion", 0 },
            { "maxWireVersion", 21 },
            { "readOnly", false },
        });
    }

    private BsonTimestamp ClusterTime() => new((int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(), Interlocked.Increment(ref _clusterIncrement));

    /// <summary>
    /// Replies carry no $clusterTime or operationTime, which a real replica-set member adds to each
    /// reply.
    /// </summary>
    private static BsonDocument Ok(BsonDocument fields = null)
    {
        var result = fields ?? new BsonDocument();
        result["ok"] = 1.0;
        return result;
    }

    /// <summary>
    /// The whole result goes into firstBatch with cursor id 0, so batchSize is ignored and the
    /// driver never issues getMore. MongoDB returns at most the batch size, 101 documents by
    /// default for find, and keeps a cursor open for the rest.
    /// </summary>
    private static BsonDocument Cursor(string ns, List<BsonDocument> documents, long id = 0)
        => Ok(new BsonDocument("cursor", new BsonDocument { { "firstBatch", new BsonArray(documents) }, { "id", id }, { "ns", ns } }));

    private Dictionary<string, Collection> Database(string name)
    {
        if (!_databases.TryGetValue(name, out var database))
        {
            _databases[name] = database = new Dictionary<string, Collection>();
        }

        return database;
    }

    private Collection Existing(string db, string name)
        => Database(db).TryGetValue(name, out var collection) ? collection : throw new MongoStandInException(26, "NamespaceNotFound", $"ns does not exist: {db}.{name}");

    /// <summary>A collection to write to, created when missing; views are read-only.</summary>
    private Collection Writable(string db, string name, out bool created)
    {
        created = false;
        if (!Database(db).TryGetValue(name, out var collection))
        {
            Database(db)[name] = collection = new Collection(name, new BsonDocument());
            created = true;
        }

        return collection.IsView ? throw new MongoStandInException(166, "CommandNotSupportedOnView", $"Namespace {db}.{name} is a view, not a collection") : collection;
    }

    /// <summary>The documents a request sees: a view's pipeline applied to its source, the transaction's own copy, or the stored list.</summary>
    private List<BsonDocument> Read(string db, string name, Context context)
    {
        if (!Database(db).TryGetValue(name, out var collection))
        {
            return [];
        }

        if (collection.IsView)
        {
            return Pipeline.Run(Read(db, collection.Options["viewOn"].AsString, context), collection.Options.GetValue("pipeline", new BsonArray()).AsBsonArray, i => Read(db, i, context));
        }

        return Documents(db, collection, context);
    }

    private List<BsonDocument> Documents(string db, Collection collection, Context context)
    {
        var transaction = context.Transaction;
        if (transaction == null)
        {
            return collection.Documents;
        }

        var ns = $"{db}.{collection.Name}";
        if (!transaction.Copies.TryGetValue(ns, out var copy))
        {
            // The snapshot of each collection is taken when the transaction first touches that
            // collection, not when the transaction starts. A commit that lands in between is
            // therefore visible here, while MongoDB reads every collection at one point in time.
            transaction.Copies[ns] = copy = collection.Documents.Select(i => (BsonDocument)i.DeepClone()).ToList();
        }

        return copy;
    }

    /// <summary>Marks a document as written by the request: a transaction takes its lock, and conflicts with another holder or a later commit.</summary>
    private void Written(string db, Collection collection, BsonValue id, Context context)
    {
        var key = Bson.Key(id);
        var ns = $"{db}.{collection.Name}";
        var transaction = context.Transaction;
        if (transaction == null)
        {
            collection.Versions[key] = ++_version;
            return;
        }

        var lockKey = $"{ns}\0{key}";
        if ((_documentLocks.TryGetValue(lockKey, out var holder) && holder != transaction) ||
            (collection.Versions.TryGetValue(key, out var version) && version > transaction.Snapshot))
        {
            context.Session.Transaction = null;
            context.Session.LastEnded = transaction.Number;
            EndTransaction(transaction, false);
            throw new MongoStandInException(112, "WriteConflict", "Caused by :: Write conflict during plan execution and yielding is disabled. :: Please retry your operation or multi-document transaction.");
        }

        _documentLocks[lockKey] = transaction;
        if (!transaction.Written.TryGetValue(ns, out var written))
        {
            transaction.Written[ns] = written = new HashSet<string>();
        }

        written.Add(key);
        transaction.WrittenIds[$"{ns}\0{key}"] = id;
    }

    /// <summary>Commits (writes each document the transaction wrote to the stored list, with its change event) or aborts a transaction.</summary>
    private void EndTransaction(Transaction transaction, bool commit)
    {
        foreach (var key in _documentLocks.Where(i => i.Value == transaction).Select(i => i.Key).ToList())
        {
            _documentLocks.Remove(key);
        }

        if (!commit)
        {
            return;
        }

        foreach (var (ns, keys) in transaction.Written)
        {
            var db = ns[..ns.IndexOf('.')];
            if (!Database(db).TryGetValue(ns[(db.Length + 1)..], out var collection))
            {
                continue;
            }

            var copy = transaction.Copies[ns];
            foreach (var key in keys)
            {
                var after = copy.FirstOrDefault(i => Bson.Key(i["_id"]) == key);
                var index = collection.Documents.FindIndex(i => Bson.Key(i["_id"]) == key);
                var before = index >= 0 ? collection.Documents[index] : null;
                if (after == null && before == null)
                {
                    continue;
                }

                if (after == null)
                {
                    collection.Documents.RemoveAt(index);
                }
                else if (index >= 0)
                {
                    collection.Documents[index] = after;
                }
                else
                {
                    collection.Documents.Add(after);
                }

                collection.Versions[key] = ++_version;
                // A committed transaction passes no replaced flag, so Changed reports each changed
                // document as an insert, a delete or a replace with fullDocument. It never reports
                // an update with updateDescription, as MongoDB would for an update-operator
                // change.
                Changed(db, collection.Name, transaction.WrittenIds[$"{ns}\0{key}"], before, after, null);
            }
        }
    }

    private static void CheckUnique(List<BsonDocument> documents, BsonDocument index, BsonDocument document, BsonDocument except)
    {
        var fields = index["key"].AsBsonDocument.Names.ToList();
        // A missing field counts as null, and sparse and partialFilterExpression are never read.
        // Two documents that both lack the key therefore clash even under a sparse unique index,
        // which MongoDB allows.
        string KeyOf(BsonDocument d) => string.Join("\0", fields.Select(f => Bson.Key(Bson.Resolve(d, f).FirstOrDefault() ?? BsonNull.Value)));
        var candidates = document == null ? documents : [document];
        foreach (var candidate in candidates)
        {
            var key = KeyOf(candidate);
            if (documents.Any(i => i != candidate && i != except && KeyOf(i) == key))
            {
                throw new MongoStandInException(11000, "DuplicateKey", $"E11000 duplicate key error index: {index["name"]} dup key: {key}");
            }
        }
    }

    private static void CheckUniqueIndexes(Collection collection, List<BsonDocument> documents, BsonDocument document, BsonDocument except)
    {
        foreach (var index in collection.Indexes.Where(i => i["name"] == "_id_" || i.GetValue("unique", false).ToBoolean()))
        {
            CheckUnique(documents, index, document, except);
        }
    }

    private static BsonDocument WriteError(int index, MongoStandInException ex)
        => new() { { "index", index }, { "code", ex.Code }, { "codeName", ex.CodeName }, { "errmsg", ex.Message } };

    /// <summary>A write command's reply: write errors stop an ordered batch; a write conflict in a transaction fails the whole command.</summary>
    private static BsonDocument WriteReply(BsonDocument command, IEnumerable<BsonValue> items, Func<BsonDocument, int, int> apply, BsonDocument reply)
    {
        var errors = new BsonArray();
        var n = 0;
        var index = 0;
        foreach (var item in items)
        {
            try
            {
                n += apply(item.AsBsonDocument, index);
            }
            catch (MongoStandInException ex) when (ex.Code != 112 && ex.Code != 251)
            {
                errors.Add(WriteError(index, ex));
                if (command.GetValue("ordered", true).ToBoolean())
                {
                    break;
                }
            }

            index++;
        }

        reply["n"] = n;
        if (errors.Count > 0)
        {
            reply["writeErrors"] = errors;
        }

        return Ok(reply);
    }

    private BsonDocument Insert(string db, BsonDocument command, Context context)
    {
        var collection = Writable(db, command[0].AsString, out _);
        var documents = Documents(db, collection, context);
        return WriteReply(command, command["documents"].AsBsonArray, (document, _) =>
        {
            if (!document.Contains("_id"))
            {
                document.InsertAt(0, new BsonElement("_id", ObjectId.GenerateNewId()));
            }

            CheckUniqueIndexes(collection, documents, document, null);
            Written(db, collection, document["_id"], context);
            documents.Add(document);
            if (context.Transaction == null)
            {
                Changed(db, collection.Name, document["_id"], null, document, null);
            }

            return 1;
        }, new BsonDocument());
    }

    private BsonDocument Update(string db, BsonDocument command, Context context)
    {
        var collection = Writable(db, command[0].AsString, out _);
        var documents = Documents(db, collection, context);
        var modified = 0;
        var upserted = new BsonArray();
        var reply = WriteReply(command, command["updates"].AsBsonArray, (update, index) =>
        {
            var filter = update["q"].AsBsonDocument;
            // A pipeline-style update, where u is an array, fails AsBsonDocument here. The
            // exception is not a MongoStandInException, so the whole command returns InternalError
            // instead of a per-item write error. MongoDB accepts update pipelines.
            var change = update["u"].AsBsonDocument;
            var matches = documents.Where(i => Matcher.Matches(i, filter)).ToList();
            if (!update.GetValue("multi", false).ToBoolean())
            {
                matches = matches.Take(1).ToList();
            }

            if (matches.Count == 0)
            {
                if (update.GetValue("upsert", false).ToBoolean())
                {
                    var document = Upsert(db, collection, documents, filter, change, context);
                    upserted.Add(new BsonDocument { { "index", index }, { "_id", document["_id"] } });
                    return 1;
                }

                return 0;
            }

            foreach (var match in matches)
            {
                if (Modify(db, collection, documents, match, change, context))
                {
                    modified++;
                }
            }

            return matches.Count;
        }, new BsonDocument());
        reply["nModified"] = modified;
        if (upserted.Count > 0)
        {
            reply["upserted"] = upserted;
        }

        return reply;
    }

    private BsonDocument Upsert(string db, Collection collection, List<BsonDocument> documents, BsonDocument filter, BsonDocument change, Context context)
    {
        var seed = Pipeline.UpsertSeed(filter);
        BsonDocument document;
        if (Pipeline.IsReplacement(change))
        {
            document = (BsonDocument)change.DeepClone();
            if (!document.Contains("_id") && seed.TryGetValue("_id", out var seedId))
            {
                document.InsertAt(0, new BsonElement("_id", seedId));
            }
        }
        else
        {
            document = seed;
            Pipeline.ApplyUpdate(document, change, true);
        }

        if (!document.Contains("_id"))
        {
            document.InsertAt(0, new BsonElement("_id", ObjectId.GenerateNewId()));
        }

        CheckUniqueIndexes(collection, documents, document, null);
        Written(db, collection, document["_id"], context);
        documents.Add(document);
        if (context.Transaction == null)
        {
            Changed(db, collection.Name, document["_id"], null, document, null);
        }

        return document;
    }

    /// <summary>Replaces or updates one stored document; true when it changed.</summary>
    private bool Modify(string db, Collection collection, List<BsonDocument> documents, BsonDocument match, BsonDocument change, Context context)
    {
        BsonDocument updated;
        if (Pipeline.IsReplacement(change))
        {
            updated = (BsonDocument)change.DeepClone();
            if (updated.TryGetValue("_id", out var newId) && !Bson.Equal(newId, match["_id"]))
            {
                throw new MongoStandInException(66, "ImmutableField", "After applying the update, the (immutable) field '_id' was found to have been altered");
            }

            updated.Remove("_id");
            updated.InsertAt(0, new BsonElement("_id", match["_id"]));
        }
        else
        {
            updated = (BsonDocument)match.DeepClone();
            Pipeline.ApplyUpdate(updated, change, false);
        }

        if (updated.Equals(match))
        {
            return false;
        }

        CheckUniqueIndexes(collection, documents, updated, match);
        Written(db, collection, match["_id"], context);
        documents[documents.IndexOf(match)] = updated;
        if (context.Transaction == null)
        {
            Changed(db, collection.Name, match["_id"], match, updated, Pipeline.IsReplacement(change));
        }

        return true;
    }

    private BsonDocument Delete(string db, BsonDocument command, Context context)
    {
        var collection = Writable(db, command[0].AsString, out _);
        var documents = Documents(db, collection, context);
        return WriteReply(command, command["deletes"].AsBsonArray, (delete, _) =>
        {
            var matches = documents.Where(i => Matcher.Matches(i, delete["q"].AsBsonDocument)).ToList();
            if (delete.GetValue("limit", 0).ToInt32() == 1)
            {
                matches = matches.Take(1).ToList();
            }

            foreach (var match in matches)
            {
                Written(db, collection, match["_id"], context);
                documents.Remove(match);
                if (context.Transaction == null)
                {
                    Changed(db, collection.Name, match["_id"], match, null, null);
                }
            }

            return matches.Count;
        }, new BsonDocument());
    }

    private BsonDocument FindAndModify(string db, BsonDocument command, Context context)
    {
        var collection = Writable(db, command[0].AsString, out _);
        var documents = Documents(db, collection, context);
        var filter = command.GetValue("query", new BsonDocument()).AsBsonDocument;
        var match = Pipeline.Sort(documents.Where(i => Matcher.Matches(i, filter)), command.GetValue("sort", null)?.AsBsonDocument).FirstOrDefault();
        var returnNew = command.GetValue("new", false).ToBoolean();
        var lastError = new BsonDocument { { "n", 0 }, { "updatedExisting", false } };
        BsonDocument value = null;
        if (command.GetValue("remove", false).ToBoolean())
        {
            if (match != null)
            {
                Written(db, collection, match["_id"], context);
                documents.Remove(match);
                if (context.Transaction == null)
                {
                    Changed(db, collection.Name, match["_id"], match, null, null);
                }

                lastError["n"] = 1;
                value = match;
            }
        }
        else if (match != null)
        {
            Modify(db, collection, documents, match, command["update"].AsBsonDocument, context);
            lastError["n"] = 1;
            lastError["updatedExisting"] = true;
            value = returnNew ? documents.First(i => Bson.Equal(i["_id"], match["_id"])) : match;
        }
        else if (command.GetValue("upsert", false).ToBoolean())
        {
            var document = Upsert(db, collection, documents, filter, command["update"].AsBsonDocument, context);
            lastError["n"] = 1;
            lastError["upserted"] = document["_id"];
            value = returnNew ? document : null;
        }

        if (value != null && command.TryGetValue("fields", out var fields) && fields.AsBsonDocument.ElementCount > 0)
        {
            value = Pipeline.Project(value, fields.AsBsonDocument);
        }

        return Ok(new BsonDocument { { "lastErrorObject", lastError }, { "value", (BsonValue)value ?? BsonNull.Value } });
    }

    private BsonDocument OpenChangeStream(string db, BsonDocument command)
    {
        var stream = new ChangeStream(db, command[0].IsString ? command[0].AsString : null)
        {
            ResumeToken = new BsonDocument("_data", Interlocked.Read(ref _eventNumber).ToString("X16")),
        };
        var id = Interlocked.Increment(ref _nextCursorId);
        _changeStreams[id] = stream;
        var reply = Cursor($"{db}.{(stream.Collection ?? "$cmd.aggregate")}", [], id);
        reply["cursor"]["postBatchResumeToken"] = stream.ResumeToken;
        return reply;
    }

    /// <summary>Waits up to maxTimeMS (1 s by default) for the next changes of a change stream.</summary>
    private async Task<BsonDocument> ChangeStreamGetMoreAsync(BsonDocument command, CancellationToken cancellationToken)
    {
        var id = command[0].ToInt64();
        ChangeStream stream;
        lock (_lock)
        {
            stream = _changeStreams[id];
        }

        var wait = TimeSpan.FromMilliseconds(command.GetValue("maxTimeMS", 1000).ToInt32());
        if (stream.Events.Count == 0)
        {
            await stream.Signal.WaitAsync(wait, cancellationToken);
        }

        lock (_lock)
        {
            if (!_changeStreams.ContainsKey(id))
            {
                throw new MongoStandInException(43, "CursorNotFound", $"cursor id {id} not found");
            }

            var batch = new BsonArray();
            while (stream.Events.Count > 0)
            {
                batch.Add(stream.Events.Dequeue());
            }

            while (stream.Signal.CurrentCount > 0)
            {
                stream.Signal.Wait(0);
            }

            if (batch.Count > 0)
            {
                stream.ResumeToken = batch[^1]["_id"].AsBsonDocument;
            }

            return Ok(new BsonDocument("cursor", new BsonDocument
            {
                { "nextBatch", batch },
                { "id", id },
                { "ns", $"{stream.Database}.{command["collection"].AsString}" },
                { "postBatchResumeToken", stream.ResumeToken },
            }));
        }
    }

    /// <summary>Hands a committed change to the change streams that watch its collection.</summary>
    private void Changed(string db, string collection, BsonValue id, BsonDocument before, BsonDocument after, bool? replaced)
    {
        if (_changeStreams.Count == 0)
        {
            return;
        }

        var operation = before == null ? "insert" : after == null ? "delete" : replaced == false ? "update" : "replace";
        var change = new BsonDocument
        {
            { "_id", new BsonDocument("_data", Interlocked.Increment(ref _eventNumber).ToString("X16")) },
            { "operationType", operation },
            { "clusterTime", ClusterTime() },
            { "wallTime", DateTime.UtcNow },
            { "ns", new BsonDocument { { "db", db }, { "coll", collection } } },
            { "documentKey", new BsonDocument("_id", id) },
        };
        if (operation is "insert" or "replace")
        {
            // Update events never carry fullDocument, even when the stream asked for updateLookup,
            // which MongoDB honours.
            change["fullDocument"] = after.DeepClone();
        }
        else if (operation == "update")
        {
            var updated = new BsonDocument(after.Where(i => !before.TryGetValue(i.Name, out var old) || !old.Equals(i.Value)));
            var removed = new BsonArray(before.Names.Where(i => !after.Contains(i)));
            change["updateDescription"] = new BsonDocument { { "updatedFields", updated.DeepClone() }, { "removedFields", removed }, { "truncatedArrays", new BsonArray() } };
        }

        foreach (var stream in _changeStreams.Values.Where(i => i.Database == db && (i.Collection == null || i.Collection == collection)))
        {
            stream.Events.Enqueue(change);
            stream.Signal.Release();
        }
    }
}
