using Weltetor.Wildcat.Shared.Authentication.Enums;
using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.Services.Permissions.Dtos;

/// <summary>
/// The permission tenant user authentication.
/// </summary>
public class PermissionTenantUserAuthentication : IDto
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PermissionTenantUserAuthentication"/> class.
    /// </summary>
    /// <param name="authenticationType">
    /// The authentication type.
    /// </param>
    /// <param name="authentication">
    /// The authentication.
    /// </param>
    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public PermissionTenantUserAuthentication(AuthenticationTypes authenticationType, string authentication)
    {
        // Both JSON serializers bind these two parameters to their properties by name.
        this.AuthenticationType = authenticationType;
        // The authentication string is stored verbatim, with no null, empty or format check
        // against the authentication type.
        this.Authentication = authentication;
    }

    /// <summary>
    /// Gets the authentication type.
    /// </summary>
    public AuthenticationTypes AuthenticationType { get; }

    /// <summary>
    /// Gets the authentication.
    /// </summary>
    public string Authentication { get; }
}
