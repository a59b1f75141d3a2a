/*
 * Carries the result of decoding a credential: the provider's user id, which provider produced it,
 * how long it stays valid, the sign-in provider and optional claims. The constructor sets all of
 * them, and only SignInProvider can change afterwards.
 */
using Weltetor.Wildcat.Shared.Authentication.Enums;

namespace Weltetor.Wildcat.Shared.Authentication.Models;

public class DecodedToken : IDecodedToken
{
    public DecodedToken(string providerUserId, AuthenticationProviders provider, TimeSpan expiresIn, string? signInProvider, Dictionary<string, object>? claims)
    {
        ProviderUserId = providerUserId;
        Provider = provider;
        ExpiresIn = expiresIn;
        SignInProvider = signInProvider;
        Claims = claims;
    }

    public string ProviderUserId { get; private set; }
    public AuthenticationProviders Provider { get; private set; }
    public TimeSpan ExpiresIn { get; private set; }
    public IReadOnlyDictionary<string, object>? Claims { get; private set; }

    public string? SignInProvider { get; set; }
}
