/*
 * Email provider settings; only SendGrid is configured, and its Host defaults to the public
 * SendGrid API.
 */
namespace Weltetor.Wildcat.Shared.Services.Email
{
    public class EmailProviderOptions
    {
        public SendGridOptions SendGrid { get; set; }

        public class SendGridOptions
        {
            public string ApiKey { get; set; }

            public string Host { get; set; } = "https://api.sendgrid.com";
        }
    }
}
