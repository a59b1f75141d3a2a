/*
 * Email provider settings, holding the SendGrid API key under a nested SendGrid section.
 */
namespace Weltetor.Wildcat.Shared.ConfigurationOptions;

public class EmailProviderOptions
{
    #nullable disable
    public SendGridOptions SendGrid { get; set; }

    public class SendGridOptions
    {
        public string ApiKey { get; set; }
    }
}
