// Stand-in for the RedisJSON module (see README): the JSON.* commands that the library's RedisJson sends,
// carried out on documents kept as JSON text under their keys in the real Redis.
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace RedisJsonProxy;

public static class JsonCommands
{
    private const string NoKey = "ERR could not perform this operation on a key that doesn't exist";

    /// <summary>
    /// Runs one JSON command on its own upstream connection: WATCH, GET, change, then MULTI / SET KEEPTTL / EXEC,
    /// retried when another client changed the key meanwhile, so each command stays atomic.
    /// </summary>
    public static object? Execute(RespStream redis, IReadOnlyList<string> args)
    {
        // JSON.GET with only a key is refused here as a wrong number of arguments, whereas
        // RedisJSON treats a missing path as the root.
        if (args.Count < 3) return new RespError($"ERR wrong number of arguments for '{args[0].ToLowerInvariant()}' command");
        var key = args[1];
        while (true)
        {
            redis.Call("WATCH", key);
            var stored = redis.Call("GET", key);
            if (stored is RespError error)
            {
                redis.Call("UNWATCH");
                return error;
            }

            var document = stored is byte[] text ? JsonNode.Parse(text) : null;
            object? reply;
            JsonNode? changed;
            try
            {
                (reply, changed) = Run(args[0].ToUpperInvariant(), document, stored != null, args);
            }
            catch (Exception e) when (e is JsonException or FormatException or ArgumentException)
            {
                redis.Call("UNWATCH");
                return new RespError("ERR " + e.Message);
            }

            if (changed == null)
            {
                redis.Call("UNWATCH");
                return reply;
            }

            redis.Call("MULTI");
            // The document is stored as a plain string, so the key's Redis TYPE reports string
            // rather than RedisJSON's own JSON type, and ordinary string commands can read or
            // overwrite it.
            redis.Call("SET", key, changed.ToJsonString(), "KEEPTTL");
            if (redis.Call("EXEC") != null) return reply;
        }
    }

    private static (object? Reply, JsonNode? Changed) Run(string command, JsonNode? document, bool exists, IReadOnlyList<string> args)
    {
        // Each path is a single chain of names and indexes, so it matches at most one node,
        // whereas RedisJSON's JSONPath also accepts wildcards, recursive descent, slices and
        // filters that can match several.
        var path = Parse(args[2]);
        switch (command)
        {
            case "JSON.SET":
                return Set(document, exists, path, JsonNode.Parse(args[3]), args.Count > 4 ? args[4].ToUpperInvariant() : null);
            case "JSON.GET":
                if (!exists) return (null, null);
                var found = Find(document, path);
                // Only args[2] is read, so extra paths and formatting options are ignored. The
                // reply is always wrapped in an array, even for a legacy path without '$', which
                // RedisJSON answers with the bare value.
                return (found.Found ? $"[{found.Node?.ToJsonString() ?? "null"}]" : "[]", null);
            case "JSON.TYPE":
                if (!exists) return (null, null);
                var typed = Find(document, path);
                return (typed.Found ? new object?[] { TypeName(typed.Node) } : Array.Empty<object?>(), null);
        }

        if (!exists)
        {
            return command is "JSON.STRLEN" or "JSON.ARRLEN" or "JSON.OBJKEYS" ? (null, null) : (new RespError(NoKey), null);
        }

        var match = Find(document, path);
        if (!match.Found) return (command == "JSON.NUMINCRBY" ? "[]" : Array.Empty<object?>(), null);
        var node = match.Node;
        switch (command)
        {
            case "JSON.NUMINCRBY":
                if (node is not JsonValue number || number.GetValueKind() != JsonValueKind.Number) return ("[null]", null);
                var step = decimal.Parse(args[3], CultureInfo.InvariantCulture);
                var sum = number.GetValue<decimal>() + step;
                JsonNode result = sum == decimal.Truncate(sum) && !args[3].Contains('.') && !number.ToJsonString().Contains('.')
                    ? JsonValue.Create((long)sum)
                    : JsonValue.Create((double)sum);
                return ($"[{result.ToJsonString()}]", Replace(document!, match, result));
            case "JSON.STRAPPEND":
                if (node is not JsonValue str || str.GetValueKind() != JsonValueKind.String) return (new object?[] { null }, null);
                var appended = str.GetValue<string>() + JsonNode.Parse(args[3])!.GetValue<string>();
                return (new object?[] { (long)appended.Length }, Replace(document!, match, JsonValue.Create(appended)));
            case "JSON.STRLEN":
                return (new object?[] { node is JsonValue s && s.GetValueKind() == JsonValueKind.String ? (long)s.GetValue<string>().Length : null }, null);
            case "JSON.OBJKEYS":
                return (new object?[] { node is JsonObject o ? o.Select(p => (object?)p.Key).ToArray() : null }, null);
            case "JSON.ARRLEN":
                return (new object?[] { node is JsonArray a ? (long)a.Count : null }, null);
            case "JSON.ARRAPPEND":
                if (node is not JsonArray target) return (new object?[] { null }, null);
                foreach (var value in args.Skip(3)) target.Add(JsonNode.Parse(value));
                return (new object?[] { (long)target.Count }, document);
            case "JSON.ARRINSERT":
                if (node is not JsonArray into) return (new object?[] { null }, null);
                var index = int.Parse(args[3], CultureInfo.InvariantCulture);
                if (index < 0) index += into.Count;
                if (index < 0 || index > into.Count) return (new RespError("ERR index out of bounds"), null);
                foreach (var value in args.Skip(4)) into.Insert(index++, JsonNode.Parse(value));
                return (new object?[] { (long)into.Count }, document);
            default:
                return (new RespError($"ERR unknown command '{command}'"), null);
        }
    }

    private static (object? Reply, JsonNode? Changed) Set(JsonNode? document, bool exists, List<object> path, JsonNode? value, string? condition)
    {
        if (path.Count == 0)
        {
            if (exists ? condition == "NX" : condition == "XX") return (null, null);
            return (new RespSimple("OK"), value ?? JsonValue.Create((string?)null));
        }

        if (!exists) return (new RespError("ERR new objects must be created at the root"), null);
        var parent = Find(document, path.Take(path.Count - 1));
        var last = path[^1];
        switch (parent.Node)
        {
            case JsonObject obj when last is string name:
                if (obj.ContainsKey(name) ? condition == "NX" : condition == "XX") return (null, null);
                obj[name] = value;
                return (new RespSimple("OK"), document);
            case JsonArray array when last is int index:
                if (index < 0) index += array.Count;
                if (index < 0 || index >= array.Count || condition == "NX") return (null, null);
                array[index] = value;
                return (new RespSimple("OK"), document);
            default:
                return (null, null);
        }
    }

    private readonly record struct Match(bool Found, JsonNode? Node, JsonNode? Parent, object? Step);

    private static Match Find(JsonNode? document, IEnumerable<object> path)
    {
        var current = new Match(true, document, null, null);
        foreach (var step in path)
        {
            switch (current.Node, step)
            {
                case (JsonObject obj, string name) when obj.ContainsKey(name):
                    current = new Match(true, obj[name], obj, name);
                    break;
                case (JsonArray array, int index) when index < array.Count && index >= -array.Count:
                    var at = index < 0 ? index + array.Count : index;
                    current = new Match(true, array[at], array, at);
                    break;
                default:
                    return new Match(false, null, null, null);
            }
        }

        return current;
    }

    private static JsonNode Replace(JsonNode document, Match match, JsonNode value)
    {
        switch (match.Parent, match.Step)
        {
            case (JsonObject obj, string name): obj[name] = value; return document;
            case (JsonArray array, int index): array[index] = value; return document;
            default: return value;
        }
    }

    private static string TypeName(JsonNode? node) => node switch
    {
        null => "null",
        JsonObject => "object",
        JsonArray => "array",
        JsonValue v => v.GetValueKind() switch
        {
            JsonValueKind.String => "string",
            JsonValueKind.Number => v.ToJsonString().Contains('.') ? "number" : "integer",
            JsonValueKind.True or JsonValueKind.False => "boolean",
            _ => "null"
        },
    };

    /// <summary>
    /// Parses "$", "$.a.b", "$.arr[2]" and "$['a']" into object names and array indexes.
    /// </summary>
    public static List<object> Parse(string path)
    {
        if (!path.StartsWith('$')) path = "$." + path;
        var steps = new List<object>();
        var i = 1;
        while (i < path.Length)
        {
            if (path[i] == '.')
            {
                var end = path.IndexOfAny(['.', '['], i + 1);
                if (end < 0) end = path.Length;
                steps.Add(path[(i + 1)..end]);
                i = end;
            }
            else if (path[i] == '[')
            {
                var end = path.IndexOf(']', i);
                if (end < 0) throw new FormatException($"invalid path '{path}'");
                var inner = path[(i + 1)..end];
                steps.Add(inner.StartsWith('\'') || inner.StartsWith('"') ? inner[1..^1] : int.Parse(inner, CultureInfo.InvariantCulture));
                i = end + 1;
            }
            else
            {
                throw new FormatException($"invalid path '{path}'");
            }
        }

        return steps;
    }
}
