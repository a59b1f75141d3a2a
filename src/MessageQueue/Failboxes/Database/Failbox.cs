/*
 * Persists a failed envelope as an entity. The constructor copies its routing and tracing fields,
 * keeps its JSON as raw text, and stores Version and Culture as strings so they can be saved and
 * rebuilt. IncreaseTries schedules the next retry with a growing delay, and SetException records
 * the error. GetPayload turns the stored record back into a message payload with headers for
 * resending.
 */
using System.Globalization;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Models;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Weltetor.Wildcat.Shared.MessageQueue.Failboxes.Database;

public class Failbox : Entity, IAggregateRoot, IEnvelope
{
    /// <summary>
    /// This is the envelope's JSON exactly as its ToJson returned it. GetData, ToJson and
    /// GetPayload all read it; none of them re-serializes the properties.
    /// </summary>
    private readonly string _rawJson;

    private string? _cultureName;

    private string? _version;

    public Failbox(IEnvelope envelope)
    {
        Id = envelope.Id;
        
        // Main
        Type = envelope.Type;
        Version = envelope.Version;
        Topic = envelope.Topic;

        // Tracing
        Partition = envelope.Partition;
        Tries = envelope.Tries;
        LastErrorCode = envelope.LastErrorCode;
        ProducerId = envelope.ProducerId;
        XCorrelationId = envelope.XCorrelationId;
        TypeName = envelope.TypeName;
        OriginalTime = envelope.OriginalTime;
        // A new failbox has no retry time until IncreaseTries sets one.
        NextRetryTime = null;
        _cultureName = envelope.Culture.Name;
        _rawJson = envelope.ToJson();
    }

    private Failbox()
    {
    }

    public EventTypes Type { get; private set; }

    public Version Version
    {
        // The Version is parsed from the stored text on every read, so each get returns a new
        // object. The parse throws if the text is null or malformed.
        get => new(_version);
        private set => _version = value.ToString();
    }

    public string Topic { get; private set; }

    public CultureInfo Culture
    {
        // The CultureInfo is rebuilt from the stored culture name on every read.
        get => new(_cultureName);
        private set => _cultureName = value.Name;
    }

    public int Partition { get; private set; }

    public int Tries { get; private set; }

    public Guid? LastErrorCode { get; private set; }

    public Guid ProducerId { get; private set; }

    public Guid? XCorrelationId { get; private set; }

    public string? TypeName { get; private set; }

    public DateTime OriginalTime { get; private set; }

    public DateTime? NextRetryTime { get; private set; }

    public ExceptionObject? Exception { get; private set; }

    public IReadOnlyCollection<T> GetData<T>() where T : IMessageQueueDto
    {
        // The raw JSON must be an array whose elements deserialize to T.
        return JsonConvert.DeserializeObject<IReadOnlyCollection<T>>(_rawJson);
    }

    public void SetException(Exception ex)
    {
        Exception = new ExceptionObject(ex.Message, ex.Source, ex.StackTrace, ex.GetType().Name);
    }

    public void IncreaseTries()
    {
        Tries++;

        // The tries count is clamped to 13..200 before the delay formula, and integer division
        // truncates. Tries 1 to 13 all give 13*14/3 = 60 seconds, and Tries 20 gives 20*21/3 = 140
        // seconds. From Tries 104 on (104*105/3 = 3640) the one-hour cap holds the delay at 3600
        // seconds. The lower bound of 1 is never reached.
        var clampedTries = Math.Clamp(Tries, 13, 200);
        var addSeconds = Math.Clamp(clampedTries * (clampedTries + 1) / 3, 1, 60 * 60);

        NextRetryTime = DateTime.UtcNow.AddSeconds(addSeconds);
    }

    /// <summary>
    /// Tries is overwritten rather than incremented, and NextRetryTime stays as it was.
    /// </summary>
    public void SetLastErrorCode(Guid lastErrorCode, int tries)
    {
        LastErrorCode = lastErrorCode;
        Tries = tries;
    }

    public string ToJson()
    {
        return _rawJson;
    }

    public MessagePayload GetPayload()
    {
        var headers = new Dictionary<string, string>(10);
        // The failbox Id becomes the message key and the raw JSON becomes the body. The meta time
        // is local DateTime.Now, while OriginalTime is sent in round-trip "o" format. The header
        // dictionary is sized for 10 entries; seven are added.
        var payload = new MessagePayload(new MessagePayloadMeta(Topic, Partition, DateTime.Now, null), Id.ToString(), JToken.Parse(ToJson()), headers);
        payload.AddHeader("Tries", Tries);
        payload.AddHeader("Type", TypeName);
        payload.AddHeader("Version", Version);
        payload.AddHeader("Culture", Culture.Name);
        payload.AddHeader("EventName", Type);
        payload.AddHeader("XCorrelationId", XCorrelationId);
        payload.AddHeader("OriginalTime", OriginalTime.ToString("o"));

        return payload;
    }
}
