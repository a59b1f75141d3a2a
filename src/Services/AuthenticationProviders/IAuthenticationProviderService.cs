/*
 * Contract for an external identity provider. It creates, looks up, updates, disables and deletes
 * users by email or provider user id. It also decodes tokens, issues custom tokens, and returns
 * password-reset and email-verification strings. Provider names the AuthenticationProviders value
 * an implementation serves.
 */
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.Services.AuthenticationProviders;

public interface IAuthenticationProviderService
{
    Weltetor.Wildcat.Shared.Enums.AuthenticationProviders Provider { get; }

    Task<AuthenticationUser> CreateUserAsync(
        PersonalName name,
        EmailAddress email,
        Password password,
        bool? emailVerified = null);

    Task<AuthenticationUser> GetUserByEmailAsync(EmailAddress email);

    Task<AuthenticationUser> GetUserByProviderUserIdAsync(string providerUserId);

    Task UpdateUserAsync(
        string providerUserId,
        EmailAddress email,
        PersonalName name,
        bool? emailVerified = null);

    Task UpdateUserPasswordAsync(
        string providerUserId,
        Password password);

    Task DeleteUserAsync(string providerUserId);

    /// <summary>
    /// One method covers both disabling and re-enabling, chosen by the disabled flag.
    /// </summary>
    Task DisableUserAsync(string providerUserId, bool disabled);

    Task<DecodedToken> DecodeTokenAsync(string token, CancellationToken cancellationToken);

    Task<string> CreateCustomTokenAsync(string uuid);
    
    /// <summary>
    /// Takes no arguments and returns only a Task.
    /// </summary>
    Task Reverse();
    
    Task<string> PasswordReset(EmailAddress email);
    
    Task<string> GenerateEmailVerificationLink(EmailAddress email);
}
