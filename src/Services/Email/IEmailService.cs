/*
 * Sends template-based emails from one sender to a list of recipients, with an object payload and
 * optional attachments.
 */
namespace Weltetor.Wildcat.Shared.Services.Email;

public interface IEmailService
{
    public Task<EmailResponse> SendTemplateEmailsAsync(
        string from,
        List<string> to,
        string templateId,
        object payload,
        List<EmailAttachment>? attachments,
        CancellationToken cancellationToken);
}
