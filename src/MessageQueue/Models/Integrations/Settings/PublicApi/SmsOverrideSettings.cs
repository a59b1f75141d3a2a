namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Integrations.Settings.PublicApi;

public class SmsOverrideSettings
{
    /// <summary>
    /// Defaults to false, leaving the checkout SMS untouched.
    /// </summary>
    public bool OverrideCheckoutStatusSMS { get; set; }
}
