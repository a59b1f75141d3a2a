/*
 * Holds the list of webhook URLs configured for the Omniboost integration.
 */
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.MessageQueue.Events.WebHooks;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Integrations.Settings.Omniboost;

public class OmniboostSettings
{
    public List<WebHookUrl> WebhookUrls { get; set; }
}
