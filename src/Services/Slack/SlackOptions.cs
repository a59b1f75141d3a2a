using System;
using System.Collections.Generic;

namespace Weltetor.Wildcat.Shared.Services.Slack;

// Configuration for the shared Slack incoming webhook.
public class SlackOptions
{
    /// <summary>
    /// The configuration section these options are bound from.
    /// </summary>
    public const string SectionName = "Slack";

    // The default webhook; blank disables notifications.
    public string WebhookUrl { get; set; }

    // The timeout for one attempt to send a message.
    public TimeSpan Timeout { get; set; }

    // Additional webhooks by name. A name that is not configured here uses WebhookUrl.
    public Dictionary<string, string> Webhooks { get; set; }

    // Messages are truncated to this length before transmission.
    public int MaxMessageLength { get; set; }
}
