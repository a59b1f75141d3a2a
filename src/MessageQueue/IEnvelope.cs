/*
 * Read-only message envelope exposing ids, event type, version, culture, topic, partition, try
 * count, timing and typed data, plus JSON and payload forms.
 */
using System.Globalization;
using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.MessageQueue;

public interface IEnvelope
{
    Guid Id { get; }
    EventTypes Type { get; }
    Version Version { get; }
    CultureInfo Culture { get; }
    string Topic { get; }
    int Partition { get; }
    int Tries { get; }
    Guid? LastErrorCode { get; }
    Guid ProducerId { get; }
    Guid? XCorrelationId { get; }
    string TypeName { get; }
    DateTime OriginalTime { get; }
    IReadOnlyCollection<T> GetData<T>() where T : IMessageQueueDto;
    string ToJson();
    /// <summary>
    /// The only mutator here; it sets the last error code and the try count together.
    /// </summary>
    void SetLastErrorCode(Guid lastErrorCode, int tries);
    MessagePayload GetPayload();
}
