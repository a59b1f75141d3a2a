/*
 * Mutable carrier for one outgoing email: sender, recipient and reply-to addresses with display
 * names, subject, template id with payload, body and attachments.
 */
namespace Weltetor.Wildcat.Shared.Services.Email
{
    public class EmailRequest
    {
        public string From { get; set; }

        public string SenderName { get; set; }

        public string To { get; set; }

        public string RecipientName { get; set; }

        public string ReplyTo { get; set; }

        public string Subject { get; set; }

        public string TemplateId { get; set; }

        public object Payload { get; set; }

        public string Body { get; set; }

        public List<EmailAttachment> Attachments { get; set; }
    }
}
