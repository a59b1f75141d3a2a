/*
 * Describes one email attachment: a file name and a content stream. The optional MIME type,
 * disposition and content id stay null when a shorter constructor is used.
 */
namespace Weltetor.Wildcat.Shared.Services.Email
{
    public class EmailAttachment
    {
        public EmailAttachment(string fileName, Stream content)
        {
            FileName = fileName;
            Content = content;
        }
        public EmailAttachment(string fileName, Stream content, DispositionTypes disposition, string contentId)
        {
            FileName = fileName;
            Content = content;
            Disposition = disposition;
            ContentId = contentId;
        }
        public EmailAttachment(string fileName, Stream content, string type, DispositionTypes disposition, string contentId)
        {
            FileName = fileName;
            Content = content;
            Type = type;
            Disposition = disposition;
            ContentId = contentId;
        }
        public string FileName { get; }
        /// <summary>
        /// The stream is stored as given and must still be readable when the message is built from
        /// it.
        /// </summary>
        public Stream Content { get; }
        public string? Type { get; }
        public DispositionTypes? Disposition { get; }
        public string? ContentId { get; }
    }
}
