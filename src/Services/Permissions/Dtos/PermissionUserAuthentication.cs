using Weltetor.Wildcat.Shared.Authentication.Enums;
using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.Services.Permissions.Dtos;

/// <summary>
/// The permission user authentication.
/// </summary>
public class PermissionUserAuthentication : IDto
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PermissionUserAuthentication"/> class.
    /// </summary>
    /// <param name="provider">
    /// The provider.
    /// </param>
    /// <param name="providerUserId">
    /// The provider user id.
    /// </param>
    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public PermissionUserAuthentication(AuthenticationProviders provider, string providerUserId)
    {
        // Both JSON serializers bind provider and providerUserId to their properties by name. The
        // provider user id is stored as given, with no null, empty or format check.
        this.Provider = provider;
        this.ProviderUserId = providerUserId;
    }

    /// <summary>
    /// Gets the provider.
    /// </summary>
    public AuthenticationProviders Provider { get; }

    /// <summary>
    /// Gets the provider user id.
    /// </summary>
    public string ProviderUserId { get; }
}
