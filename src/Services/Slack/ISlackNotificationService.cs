/*
 * Sends a SlackMessage to a webhook; IsConfigured checks a webhook synchronously, and SendAsync
 * returns a SlackNotificationResult.
 */
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Services.Slack;

#pragma warning disable S1133 // Allows later removal.
public interface ISlackNotificationService
{
    bool IsConfigured(string webhook);

    Task<SlackNotificationResult> SendAsync(
        string webhook,
        SlackMessage message,
        System.Threading.CancellationToken cancellationToken);
}
