/*
 * Implements the provider interface for the case with no provider: Provider reports None and every
 * other member throws NotImplementedException. Callers must check Provider before calling anything
 * else. HttpContextService does this before decoding a bearer token, so such requests get no
 * decoded token instead of an exception.
 */
using Weltetor.Wildcat.Shared.Authentication.Enums;
using Weltetor.Wildcat.Shared.Authentication.Models;
using Weltetor.Wildcat.Shared.Authentication.Services.AuthenticationProviders;
using Weltetor.Wildcat.Shared.ValueObjects;
using Microsoft.AspNetCore.Http;

namespace Weltetor.Wildcat.Shared.Authentication.Services.Defaults;

public class DefaultAuthenticationProviderService : IAuthenticationProviderService
{
    /// <summary>
    /// None is the value callers compare against to learn that no working provider is available.
    /// </summary>
    public Enums.AuthenticationProviders Provider => Enums.AuthenticationProviders.None;
    public Task<string> CreateCustomTokenAsync(string uuid)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Creating, updating, disabling, deleting and looking up users all throw, so account
    /// management needs a different provider.
    /// </summary>
    public Task<AuthenticationUser> CreateUserAsync(PersonalName name, EmailAddress email, Password password, bool? emailVerified = default)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// HttpContextService never reaches this, because it returns null first when Provider is None.
    /// </summary>
    public Task<DecodedToken> DecodeTokenAsync(string token, CancellationToken cancellationToken)
    {
        throw new NotImplementedException();
    }

    public Task DeleteUserAsync(string providerUserId)
    {
        throw new NotImplementedException();
    }

    public Task DisableUserAsync(string providerUserId, bool disabled)
    {
        throw new NotImplementedException();
    }

    public Task<string> GenerateEmailVerificationLink(EmailAddress email)
    {
        throw new NotImplementedException();
    }

    public Task<AuthenticationUser> GetUserByEmailAsync(EmailAddress email)
    {
        throw new NotImplementedException();
    }

    public Task<AuthenticationUser> GetUserByProviderUserIdAsync(string providerUserId)
    {
        throw new NotImplementedException();
    }

    public Task<string> PasswordReset(EmailAddress email)
    {
        throw new NotImplementedException();
    }

    public Task Reverse()
    {
        throw new NotImplementedException();
    }

    public Task UpdateUserAsync(string providerUserId, EmailAddress email, PersonalName name, bool? emailVerified = default)
    {
        throw new NotImplementedException();
    }

    public Task UpdateUserPasswordAsync(string providerUserId, Password password)
    {
        throw new NotImplementedException();
    }
}
