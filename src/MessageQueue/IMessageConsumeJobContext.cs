/*
 * Background job info carrying a message payload; it builds an envelope for a given topic prefix.
 */
using Weltetor.Wildcat.Shared.BackgroundWorkers;

namespace Weltetor.Wildcat.Shared.MessageQueue;

public interface IMessageConsumeJobContext : IBackgroundJobInfo, IThrottledBackgroundJobInfo
{
    MessagePayload Payload { get; }
    IEnvelope GetEnvelope(string topicPrefix);
}
