/*
 * Defines the operations of one external identity provider. They cover creating, finding,
 * updating, disabling and deleting users, setting passwords and decoding tokens. Further
 * operations issue custom tokens and return strings for password reset and email verification.
 * Apart from creation and lookup by email, users are addressed by the provider's own string id.
 */
using Weltetor.Wildcat.Shared.Authentication.Enums;
using Weltetor.Wildcat.Shared.Authentication.Models;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Authentication.Services.AuthenticationProviders;

public interface IAuthenticationProviderService
{
    /// <summary>
    /// Qualified with Enums because inside this namespace the bare name AuthenticationProviders
    /// resolves to the enclosing namespace segment, not to the enum.
    /// </summary>
    Enums.AuthenticationProviders Provider { get; }
    Task<AuthenticationUser> CreateUserAsync(ValueObjects.PersonalName name, ValueObjects.EmailAddress email, ValueObjects.Password password, bool? emailVerified = null);
    Task<AuthenticationUser> GetUserByEmailAsync(ValueObjects.EmailAddress email);
    Task<AuthenticationUser> GetUserByProviderUserIdAsync(string providerUserId);
    Task UpdateUserAsync(string providerUserId, ValueObjects.EmailAddress email, ValueObjects.PersonalName name, bool? emailVerified = null);
    Task UpdateUserPasswordAsync(string providerUserId, ValueObjects.Password password);
    Task DeleteUserAsync(string providerUserId);
    Task DisableUserAsync(string providerUserId, bool disabled);
    Task<DecodedToken> DecodeTokenAsync(string token, CancellationToken cancellationToken);
    Task<string> CreateCustomTokenAsync(string uuid);
    Task Reverse();
    Task<string> PasswordReset(ValueObjects.EmailAddress email);
    Task<string> GenerateEmailVerificationLink(ValueObjects.EmailAddress email);
}
