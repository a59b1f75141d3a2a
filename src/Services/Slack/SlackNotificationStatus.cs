/*
 * Outcomes of a Slack send; Sent is zero, and RateLimited is kept apart from Failed.
 */
namespace Weltetor.Wildcat.Shared.Services.Slack;

public enum SlackNotificationStatus
{
    Sent,

    NotConfigured,

    Failed,

    RateLimited
}
#pragma warning restore S1133
