/*
 * Pairs a webhook URL string with its WebhookUrlTypes category.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Integrations.Settings;

using System;
using Weltetor.Wildcat.Shared.MessageQueue.Events.WebHooks;

public class WebHookUrl
{
    public WebhookUrlTypes Type { get; set; }
    public string Url { get; set; }
}
