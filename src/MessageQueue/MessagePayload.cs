/*
 * Wraps one queue message: its key, JSON value, headers and metadata about where it came from. A
 * consumed message keeps its value as raw UTF-8 bytes and parses them into a JToken only on the
 * first read of Value, then caches the result. A deserialized message starts from an already
 * parsed JToken. GetRawValue converts in the other direction, and the headers carry routing data
 * such as the ordering key.
 */
using System.Text;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Weltetor.Wildcat.Shared.MessageQueue;

public class MessagePayload
{
    private byte[]? _rawValue;
    private JToken? _value;

    [JsonConstructor]
    public MessagePayload(MessagePayloadMeta metaData, string? key, JToken? value, Dictionary<string, string> headers)
    {
        _rawValue = null;
        Metadata = metaData;
        Key = key;
        _value = value;
        Headers = headers;
    }

    public MessagePayload(
        string topic,
        byte[]? key,
        byte[]? value,
        Dictionary<string, string> headers,
        int partition,
        Guid consumerSessionId,
        object? metaData)
    {
        Metadata = new MessagePayloadMeta(topic, partition, consumerSessionId, metaData);
        // The headers dictionary is kept by reference, so later AddHeader calls also change the
        // caller's dictionary.
        Headers = headers;

        if (key != null)
        {
            Key = Encoding.UTF8.GetString(key);
        }

        _rawValue = value;
        _value = null;
    }

    public virtual MessagePayloadMeta Metadata { get; }

    public virtual string? Key { get; }

    public virtual JToken? Value
    {
        get
        {
            // Parses once and caches the result. Invalid JSON makes JToken.Parse throw on every
            // read, since nothing gets cached.
            if (_value == null && _rawValue != null)
            {
                _value = JToken.Parse(Encoding.UTF8.GetString(_rawValue));
            }

            return _value;
        }
    }

    public virtual Dictionary<string, string> Headers { get; }

    [JsonIgnore]
    [BackgroundWorkerJsonIgnore]
    public object? Tag { get; set; }

    public byte[]? GetRawValue()
    {
        if (_rawValue != null)
        {
            return _rawValue;
        }

        // Without raw bytes, re-serializes the token in compact form, so whitespace can differ
        // from any earlier formatting.
        if (_value != null)
        {
            return Encoding.UTF8.GetBytes(_value.ToString(Formatting.None));
        }

        return null;
    }

    public void AddHeader(string key, object value)
    {
        var strValue = value.ToString();
        // Adds the header or overwrites it: an existing key gets the new text.
        if (!Headers.TryAdd(key!, strValue!))
        {
            Headers[key] = strValue!;
        }
    }

    public string? GetHeader(string key)
    {
        if (Headers.TryGetValue(key, out var value))
        {
            return value;
        }

        // Falls back to a case-insensitive, current-culture scan when the exact lookup fails.
        // Returns an empty string instead of null when nothing matches.
        foreach (var item in Headers)
        {
            if (string.Equals(item.Key, key, StringComparison.CurrentCultureIgnoreCase))
            {
                return item.Value;
            }
        }

        return string.Empty;
    }
}
