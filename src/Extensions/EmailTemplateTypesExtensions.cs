using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Extensions;

/// <summary>
/// Provides extension methods for the <see cref="EmailTemplateTypes"/> enum.
/// </summary>
public static class EmailTemplateTypesExtensions
{
    /// <summary>
    /// Returns the email template key with the specified email template type.
    /// </summary>
    /// <param name="emailTemplate">The email template type.</param>
    /// <returns>The email template key with the specified email template type.</returns>
    public static string GetEmailTemplateKey(this EmailTemplateTypes emailTemplate)
    {
        // The key is the enum type name and the member name, e.g. "EmailTemplateTypes-" followed
        // by the value name.
        return $"{nameof(EmailTemplateTypes)}-{emailTemplate}";
    }
}
