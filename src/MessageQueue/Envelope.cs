/*
 * Wraps a non-empty batch of DTOs of one runtime type in a MessagePayload that has a GUID key, a
 * JSON value and string headers. The publish constructor checks the data, prefixes the topic,
 * serializes the batch and writes the default headers and the current trace context. The consumer
 * constructor adopts an existing payload and strips the prefix from the topic name. Each getter
 * parses one header and falls back to a default when the header is missing or unparsable.
 * SetLastErrorCode writes onto the same payload instance that GetPayload returns, so callers see
 * those header changes.
 */
using System.Diagnostics;
using System.Globalization;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Telemetry.Messaging;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json.Linq;

namespace Weltetor.Wildcat.Shared.MessageQueue;

public class Envelope : IEnvelope
{
    private readonly MessagePayload _payload;

    public Envelope(string topic, string topicPrefix, EventTypes eventType, IReadOnlyCollection<IMessageQueueDto> data,
        CultureInfo culture, Guid xCorrelationId, DateTime originalTime)
    {
        // A null or empty batch throws before any header is built.
        if (data == null || !data.Any())
            throw new MessageQueueException(MessageQueueErrorCodes.InvalidEnvelopeData, "No data to envelope provided");

        if (string.IsNullOrWhiteSpace(topic))
            throw new MessageQueueException(MessageQueueErrorCodes.InvalidEnvelopeData, "No topic provided");

        // Counts distinct runtime type GUIDs. For example, two OrderDto items and one UserDto item
        // give 2, so the constructor throws.
        var type = data.Select(i => i.GetType().GUID).Distinct().Count();
        if (type != 1)
            throw new MessageQueueException(MessageQueueErrorCodes.InvalidEnvelopeData,
                "Dtos must be of a single type");

        // A null culture falls back to English, so the Culture header is always written.
        culture ??= new CultureInfo(LanguageCode.English.Code);

        Topic = topic;

        // Topic keeps the bare name, and only the payload topic carries the prefix. For example,
        // prefix "host_" and topic "orders" give "host_orders".
        var topicName = topic;
        if (!string.IsNullOrEmpty(topicPrefix))
            topicName = topicPrefix + topic;
        else
            topicName = topic;

        // The key is a fresh GUID string, which Id parses back. The headers start empty, so the
        // Tries header written next takes the Tries getter's fallback of 0.
        _payload = new MessagePayload(
            new MessagePayloadMeta(topicName),
            Guid.NewGuid().ToString(),
            JToken.FromObject(data),
            new Dictionary<string, string>(10));

        //Define default headers
        _payload.AddHeader("Tries", Tries);
        // Every item has the same type after the check above, so the first item's type name stands
        // for the whole batch.
        _payload.AddHeader("Type", data.First().GetType()?.Name);
        // GetDataVersion throws NotSupportedException when the items report different versions.
        _payload.AddHeader("Version", GetDataVersion(data));
        _payload.AddHeader("Culture", culture.Name);
        _payload.AddHeader("EventName", eventType);
        _payload.AddHeader("XCorrelationId", xCorrelationId);
        // The "o" round-trip format keeps the offset information, which the OriginalTime getter
        // needs to convert back to UTC.
        _payload.AddHeader("OriginalTime", originalTime.ToString("o"));

        // Inject the current trace context into the payload headers.
        TraceContextPropagation.Inject(_payload.Headers, Activity.Current);
    }

    /// <summary>
    /// Used when reconstructing an Envelope on the consumer side. The OriginalTime stamped at publish
    /// is read from headers — falling back to UtcNow only if the header is missing.
    /// </summary>
    public Envelope(string? topicprefix, MessagePayload payload)
    {
        _payload = payload;
        // Removes as many leading characters as the prefix has. For example, prefix "host_" turns
        // "host_orders" into "orders".
        if (!string.IsNullOrEmpty(topicprefix))
            Topic = payload.Metadata.Topic.Substring(topicprefix.Length);
        else
            Topic = payload.Metadata.Topic;
    }

    public Guid Id
    {
        get
        {
            if (Guid.TryParse(_payload.Key, out var id)) return id;

            return Guid.Empty;
        }
    }

    public EventTypes Type
    {
        get
        {
            // Parses the EventName header by enum member name or numeric string. Anything else
            // yields Unknown.
            if (Enum.TryParse(typeof(EventTypes), _payload.GetHeader("EventName"), out var type))
                return (EventTypes)type;

            return EventTypes.Unknown;
        }
    }

    public Version Version
    {
        get
        {
            if (Version.TryParse(_payload.GetHeader("Version"), out var version)) return version;

            return new Version(0, 0);
        }
    }

    public CultureInfo Culture
    {
        get
        {
            try
            {
                // The CultureInfo constructor throws on a missing or unknown name, and the catch
                // turns that into en-US.
                return new CultureInfo(_payload.GetHeader("Culture"));
            }
            catch
            {
                return new CultureInfo("en-US");
            }
        }
    }

    public string Topic { get; }

    public int Partition => _payload.Metadata.Partition;

    public int Tries
    {
        get
        {
            // Tries reads 0 until SetLastErrorCode writes a new count.
            if (int.TryParse(_payload.GetHeader("Tries"), out var tries)) return tries;

            return 0;
        }
    }

    public string? EventName => _payload.GetHeader("EventName");

    public Guid? LastErrorCode
    {
        get
        {
            if (Guid.TryParse(_payload.GetHeader("LastError"), out var lastErrorCode)) return lastErrorCode;

            return null;
        }
    }

    public Guid ProducerId
    {
        get
        {
            if (Guid.TryParse(_payload.GetHeader("ProducerId"), out var producerId)) return producerId;

            return Guid.Empty;
        }
    }

    public Guid? XCorrelationId
    {
        get
        {
            if (Guid.TryParse(_payload.GetHeader("XCorrelationId"), out var xCorrelationId)) return xCorrelationId;

            return null;
        }
    }

    public Action<IEnvelope, bool>? SendCallback { get; set; }

    public string TypeName => _payload.GetHeader("Type");

    /// <summary>
    /// Original business-event timestamp captured by the producer. Used by consumers to compute
    /// true end-to-end latency independent of consumer-side queueing delay.
    /// </summary>
    public DateTime OriginalTime
    {
        get
        {
            // DateTime.TryParse converts a UTC "o" string to local time, so a Local result is
            // converted back to UTC. Unspecified and Utc results are returned as parsed.
            if (DateTime.TryParse(_payload.GetHeader("OriginalTime"), out var t))
                return t.Kind == DateTimeKind.Local ? t.ToUniversalTime() : t;

            return DateTime.UtcNow;
        }
    }

    /// <summary>
    /// Stamps OriginalTime with the current UTC time, so test envelopes carry no separate business
    /// timestamp.
    /// </summary>
    public static Envelope CreateTestEnvelope(string topic, string? topicPrefix, EventTypes eventType,
        IReadOnlyCollection<IMessageQueueDto> data, CultureInfo culture, Guid xCorrelationId)
    {
        return new Envelope(topic, topicPrefix, eventType, data, culture, xCorrelationId, DateTime.UtcNow);
    }

    public IReadOnlyCollection<T> GetData<T>()
        where T : IMessageQueueDto
    {
        // Deserializes the JSON array written at construction. T must be compatible with the DTO
        // type that was serialized.
        return _payload.Value.ToObject<IReadOnlyCollection<T>>();
    }

    public MessagePayload GetPayload()
    {
        return _payload;
    }

    /// <summary>
    /// Writes both headers together, so Tries and LastErrorCode describe the same failed attempt.
    /// </summary>
    public void SetLastErrorCode(Guid lastErrorCode, int tries)
    {
        _payload.AddHeader("LastError", lastErrorCode);
        _payload.AddHeader("Tries", tries);
    }

    public string ToJson()
    {
        return _payload.Value.ToString();
    }

    private Version GetDataVersion(IReadOnlyCollection<IMessageQueueDto> data)
    {
        // Events report their highest version and other DTOs report their own version. Only
        // distinct versions are kept.
        var versions = data.Select(i => i is IMessageQueueEvent ev
            ? ev.GetHighestVersion()
            : i.GetDtoVersion()).Distinct();
        if (versions.Count() > 1)
            throw new NotSupportedException("Multiple versions within the same envelope is not supported");

        // The constructor rejects empty data, so at least one version exists here.
        return versions.FirstOrDefault();
    }
}
