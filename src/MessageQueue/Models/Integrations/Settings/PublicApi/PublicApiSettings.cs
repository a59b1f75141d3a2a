/*
 * Settings for the public API integration: webhook URLs, an optional integrator contact, a product
 * JSON template switch, optional email and SMS override switches, and an optional HMAC secret.
 */
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.MessageQueue.Events.WebHooks;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Integrations.Settings.PublicApi;

public class PublicApiSettings
{
    public List<WebHookUrl> WebhookUrls { get; set; }
    public Integrator? Integrator { get; set; }
    public bool UseProductJsonTemplate { get; set; }
    public EmailOverrideSettings? EmailOverrideSettings { get; set; }
    public SmsOverrideSettings? SmsOverrideSettings { get; set; }
    public string? HMACSecret { get; set; }
}
