/*
 * Email attachment disposition; Attachment is the zero default.
 */
namespace Weltetor.Wildcat.Shared.Services.Email;

public enum DispositionTypes
{
    Attachment,
    Inline
}
