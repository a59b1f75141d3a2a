/*
 * Sends templated email through SendGrid. The constructor builds one client from the configured
 * API key and host, and each send builds a template message, adds any attachments, posts it and
 * maps the reply to an EmailResponse. A refused request is logged and returned, while an exception
 * is logged and rethrown.
 */
using Microsoft.Extensions.Options;
using SendGrid;
using SendGrid.Helpers.Mail;

namespace Weltetor.Wildcat.Shared.Services.Email.SendGrid
{
    public class SendGridService : IEmailService
    {
        private readonly SendGridClient _client;
        private readonly global::Serilog.ILogger _log;

        public SendGridService(global::Serilog.ILogger log, IOptions<EmailProviderOptions> sendGridOptions)
        {
            _log = log;
            // The options are read once here, so the SendGrid section must be present when the
            // service is created.
            _client = new SendGridClient(new SendGridClientOptions()
            {
                ApiKey = sendGridOptions.Value.SendGrid.ApiKey,
                Host = sendGridOptions.Value.SendGrid.Host
            });
        }
        public async Task<EmailResponse> SendTemplateEmailsAsync(string from, List<string> to, string templateId, object payload, List<EmailAttachment> attachments, CancellationToken cancellationToken)
        {
            SendGridMessage msg;

            // Exactly one recipient uses the single-recipient helper, and any other count uses the
            // multiple-recipient helper. A null list throws here, outside the try block, so that
            // failure is not logged.
            if (to.Count == 1)
            {
                msg = MailHelper.CreateSingleTemplateEmail(
                  new EmailAddress(from),
                  new EmailAddress(to.First()),
                  templateId,
                  payload);
            }
            else
            {
                msg = MailHelper.CreateSingleTemplateEmailToMultipleRecipients(
                  new EmailAddress(from),
                  to.Select(t => new EmailAddress(t)).ToList(),
                  templateId,
                  payload);
            }

            try
            {
                if (attachments != null)
                {
                    foreach (var attachment in attachments)
                    {
                        // Each attachment's stream is read into the message here, along with its
                        // type, converted disposition and content id.
                        await msg.AddAttachmentAsync(
                            attachment.FileName,
                            attachment.Content,
                            attachment.Type,
                            ConvertDispositionType(attachment.Disposition),
                            attachment.ContentId,
                            cancellationToken);
                    }
                }

                // The provider's status code is returned as is; a rejected request is logged, not
                // thrown.
                var response = await _client.SendEmailAsync(msg, cancellationToken);
                if (response.IsSuccessStatusCode)
                    _log.Information("Successfully sent email to {To} with templateId: {TemplateId}", to, templateId);
                else
                    _log.Error("Sending email to {To} with templateId: {TemplateId} was refused with {StatusCode}", to, templateId, response.StatusCode);
                return new EmailResponse
                {
                    HttpStatusCode = response.StatusCode
                };
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Failed sending email to {To} with templateId: {TemplateId}", to, templateId);
                // The bare throw rethrows the exception with its original stack trace after it has
                // been logged.
                throw;
            }
        }

        /// <summary>
        /// A null disposition stays null, Inline maps to "inline", and Attachment or any other
        /// value maps to "attachment".
        /// </summary>
        private string ConvertDispositionType(DispositionTypes? disposition)
        {
            if (disposition == null)
                return null;
            switch (disposition)
            {
                case DispositionTypes.Attachment:
                    return "attachment";
                case DispositionTypes.Inline:
                    return "inline";
                default:
                    return "attachment";
            }
        }
    }
}
