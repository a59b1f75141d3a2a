// Stand-in for the RedisJSON module (see README): the RESP reading and writing the proxy needs.
using System.Text;

namespace RedisJsonProxy;

/// <summary>
/// A RESP2 reply as read: simple string, error, integer, bulk string (byte[]), array (object?[]) or null.
/// </summary>
public sealed record RespError(string Message);

public sealed record RespSimple(string Value);

public sealed class RespStream
{
    private readonly Stream _stream;
    private readonly Stream _output;

    public RespStream(Stream stream)
    {
        _stream = new BufferedStream(stream);
        _output = stream;
    }

    private string ReadLine(MemoryStream? raw)
    {
        var line = new StringBuilder();
        while (true)
        {
            var b = _stream.ReadByte();
            if (b < 0) throw new EndOfStreamException();
            raw?.WriteByte((byte)b);
            if (b == '\r')
            {
                var newLine = _stream.ReadByte();
                raw?.WriteByte((byte)newLine);
                return line.ToString();
            }

            line.Append((char)b);
        }
    }

    private byte[] ReadExactly(int count, MemoryStream? raw)
    {
        var buffer = new byte[count + 2];
        _stream.ReadExactly(buffer);
        raw?.Write(buffer);
        return buffer[..count];
    }

    /// <summary>Reads one reply (or request), recording its bytes in raw when given.</summary>
    public object? Read(MemoryStream? raw = null)
    {
        var line = ReadLine(raw);
        if (line.Length == 0) return Read(raw);
        var rest = line[1..];
        // Only RESP2 type prefixes are read. RESP3 replies such as maps, sets or doubles fall
        // through to the inline case.
        switch (line[0])
        {
            case '+': return new RespSimple(rest);
            case '-': return new RespError(rest);
            case ':': return long.Parse(rest);
            case '$':
                var length = int.Parse(rest);
                return length < 0 ? null : ReadExactly(length, raw);
            case '*':
                var count = int.Parse(rest);
                if (count < 0) return null;
                var items = new object?[count];
                for (var i = 0; i < count; i++) items[i] = Read(raw);
                return items;
            default:
                // An inline command: words separated by spaces.
                return line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(w => (object?)Encoding.UTF8.GetBytes(w)).ToArray();
        }
    }

    public byte[] ReadRaw()
    {
        using var raw = new MemoryStream();
        Read(raw);
        return raw.ToArray();
    }

    public void WriteRaw(byte[] bytes) => _output.Write(bytes);

    public void Flush() => _output.Flush();

    public object? Call(params string[] args)
    {
        WriteRaw(Encode(args.Select(a => (object?)Encoding.UTF8.GetBytes(a)).ToArray()));
        Flush();
        return Read();
    }

    /// <summary>Encodes a reply: the same shapes that Read returns.</summary>
    public static byte[] Encode(object? value)
    {
        using var output = new MemoryStream();
        void Write(object? v)
        {
            switch (v)
            {
                case null: output.Write("$-1\r\n"u8); break;
                case RespSimple s: output.Write(Encoding.UTF8.GetBytes($"+{s.Value}\r\n")); break;
                case RespError e: output.Write(Encoding.UTF8.GetBytes($"-{e.Message}\r\n")); break;
                case long l: output.Write(Encoding.UTF8.GetBytes($":{l}\r\n")); break;
                case int i: output.Write(Encoding.UTF8.GetBytes($":{i}\r\n")); break;
                case string str: Write(Encoding.UTF8.GetBytes(str)); break;
                case byte[] bulk:
                    output.Write(Encoding.UTF8.GetBytes($"${bulk.Length}\r\n"));
                    output.Write(bulk);
                    output.Write("\r\n"u8);
                    break;
                case object?[] array:
                    output.Write(Encoding.UTF8.GetBytes($"*{array.Length}\r\n"));
                    foreach (var item in array) Write(item);
                    break;
                default: throw new ArgumentException($"Cannot encode {v.GetType()}");
            }
        }

        Write(value);
        return output.ToArray();
    }
}
