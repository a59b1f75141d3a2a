using System;
using System.Net;

namespace Weltetor.Wildcat.Shared.Services.Slack;

// The result of a request to Slack.
//
// Slack returns HTTP 429 when it refuses another request because the
// bot or channel is sending too many updates. A helper that only reports
// success or failure hides that difference, and its caller cannot decide
// whether to retry later or inform a person that the notification was lost.
public class SlackNotificationResult
{
    /// <summary>
    /// Every result is built through the factory methods below, so Status and StatusCode always
    /// agree: Sent carries 200, RateLimited carries 429, NotConfigured carries no code.
    /// </summary>
    private SlackNotificationResult(
        SlackNotificationStatus status,
        HttpStatusCode? statusCode,
        string error,
        TimeSpan? retryAfter)
    {
        Status = status;
        StatusCode = statusCode;
        Error = error;
        RetryAfter = retryAfter;
    }

    public SlackNotificationStatus Status { get; }
    public HttpStatusCode? StatusCode { get; }
    public string Error { get; }

    // Slack's Retry-After value when the status is RateLimited.
    // It is absent when Slack does not provide the header.
    public TimeSpan? RetryAfter { get; }

    // Returns true only when Slack accepted the request.
    public bool WasSent => Status == SlackNotificationStatus.Sent;

    public static SlackNotificationResult Success() =>
        new(SlackNotificationStatus.Sent, HttpStatusCode.OK, null, null);

    public static SlackNotificationResult NotConfigured() =>
        new(SlackNotificationStatus.NotConfigured, null, null, null);

    /// <summary>
    /// The status code is null when no HTTP response was received, such as after cancellation, a
    /// timeout or an exception.
    /// </summary>
    public static SlackNotificationResult Failed(
        HttpStatusCode? statusCode,
        string error) =>
        new(SlackNotificationStatus.Failed, statusCode, error, null);

    /// <summary>
    /// A null retryAfter means Slack sent no Retry-After delta, and the caller has to choose its
    /// own delay.
    /// </summary>
    public static SlackNotificationResult RateLimited(TimeSpan? retryAfter, string error) =>
        new(SlackNotificationStatus.RateLimited,
            HttpStatusCode.TooManyRequests,
            error,
            retryAfter);
}
