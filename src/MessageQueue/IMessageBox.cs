/*
 * Posts messages for a topic and event type, optionally with an ordering key, culture and original
 * time. Each post returns its envelope. Send then pushes the posted messages and returns an
 * IMessageQueueResult to await.
 */
using System.Globalization;
using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.MessageQueue;

public interface IMessageBox
{
    IEnvelope PostMessage(string topic, EventTypes eventType, IReadOnlyCollection<IMessageQueueDto> data,
                          CultureInfo? cultureInfo = null, DateTime? originalTime = null);
    IEnvelope PostOrderedMessage(string topic, string orderingKey, EventTypes eventType, IReadOnlyCollection<IMessageQueueDto> data,
                                 CultureInfo? cultureInfo = null, DateTime? originalTime = null);
    Task<IMessageQueueResult> Send(CancellationToken cancellationToken);
    bool Any { get; }
}
