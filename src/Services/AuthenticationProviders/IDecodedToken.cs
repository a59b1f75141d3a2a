/*
 * Result of decoding a token: claims, time until expiry, provider, the provider's user id and the
 * sign-in provider.
 */
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Services.AuthenticationProviders;

public interface IDecodedToken
{
    IReadOnlyDictionary<string, object> Claims { get; }
    TimeSpan ExpiresIn { get; }
    Weltetor.Wildcat.Shared.Enums.AuthenticationProviders Provider { get; }
    string ProviderUserId { get; }

    string SignInProvider { get; }
}
