/*
 * Result of decoding an authentication token: the provider's user id, the issuing provider,
 * remaining lifetime, sign-in provider and the raw claims.
 */
namespace Weltetor.Wildcat.Shared.Services.AuthenticationProviders;

public class DecodedToken : IDecodedToken
{
    public DecodedToken(string providerUserId, Weltetor.Wildcat.Shared.Enums.AuthenticationProviders provider, TimeSpan expiresIn, string signInProvider, Dictionary<string, object> claims)
    {
        ProviderUserId = providerUserId;
        Provider = provider;
        ExpiresIn = expiresIn;
        SignInProvider = signInProvider;
        Claims = claims;
    }

    public string ProviderUserId { get; private set; }
    public Weltetor.Wildcat.Shared.Enums.AuthenticationProviders Provider { get; private set; }
    public TimeSpan ExpiresIn { get; private set; }
    /// <summary>
    /// Claims wraps the caller's Dictionary by reference, so the caller can still change it.
    /// SignInProvider is the only property with a public setter.
    /// </summary>
    public IReadOnlyDictionary<string, object>? Claims { get; private set; }
    public string SignInProvider { get; set; }
}
