/*
 * One provider's profile entry for a user: ids, display name, contact details and photo URL.
 */
namespace Weltetor.Wildcat.Shared.Services.AuthenticationProviders;

public class ProviderInfo
{
    public ProviderInfo(string? uid, string displayName, string? email, string? phoneNumber, string photoUrl, string providerId)
    {
        Uid = uid;
        DisplayName = displayName;
        Email = email;
        PhoneNumber = phoneNumber;
        PhotoUrl = photoUrl;
        ProviderId = providerId;
    }

    public string? Uid { get; private set; }
    public string? DisplayName { get; private set; }
    /// <summary>
    /// Email, PhoneNumber and PhotoUrl have no setter and can only be assigned in the constructor.
    /// </summary>
    public string? Email { get; }
    public string? PhoneNumber { get; }
    public string? PhotoUrl { get; }
    public string? ProviderId { get; private set; }
}
