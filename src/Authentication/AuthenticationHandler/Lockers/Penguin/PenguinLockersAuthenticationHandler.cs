/*
 * Authenticates requests whose Authorization header carries a fixed bearer token from
 * PenguinLockersCredentials. The token is read once at construction and compared with the header's
 * parameter. A match returns a success ticket that is built once and reused, whose name claim and
 * authentication type are both "PenguinAuthorization". A missing header gives NoResult, while an
 * unparseable header or a mismatch Fails.
 */
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text.Encodings.Web;

using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Weltetor.Wildcat.Shared.Authentication.AuthenticationHandler.Lockers.Penguin;

public class PenguinLockersAuthenticationDefaults
{
    /// <summary>
    /// The Http header scheme.
    /// </summary>
    public const string Scheme = "PenguinAuthorization";

    /// <summary>
    /// The Http header value name.
    /// </summary>
    public const string HeaderName = "Authorization";
}

public class PenguinLockersAuthenticationHandler : AuthenticationHandler<AuthenticationSchemeOptions>
{
    private readonly string?               _bearerToken;
    private readonly AuthenticationTicket _sucessTicket;

    public PenguinLockersAuthenticationHandler(
        IOptionsMonitor<AuthenticationSchemeOptions> options,
        ILoggerFactory logger, UrlEncoder encoder,
        ISystemClock clock,
        IOptions<AuthenticationOptions> authenticationOptions) : base(options, logger, encoder, clock)
    {
        if (authenticationOptions == null)
        {
            throw new ArgumentNullException(nameof(options));
        }

        if (authenticationOptions.Value == null)
        {
            throw new ArgumentNullException(nameof(authenticationOptions.Value));
        }

        // Null when PenguinLockersCredentials is absent; with a null or empty token nothing can
        // match, so any request carrying an Authorization header fails this scheme.
        _bearerToken = authenticationOptions.Value.PenguinLockersCredentials?.BearerToken;

        _sucessTicket = new AuthenticationTicket(
            new ClaimsPrincipal(
            new ClaimsIdentity([new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name", PenguinLockersAuthenticationDefaults.Scheme)], "PenguinAuthorization")), "PenguinAuthorization");
    }

    protected override async Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        if (!Request.Headers.ContainsKey(PenguinLockersAuthenticationDefaults.HeaderName))
        {
            return AuthenticateResult.NoResult();
        }

        if (!AuthenticationHeaderValue.TryParse(Request.Headers[PenguinLockersAuthenticationDefaults.HeaderName]!, out var headerValue))
        {
            return AuthenticateResult.Fail("Invalid authentication header");
        }

        // Only the parameter after the scheme word is compared, using ordinal string equality, and
        // the scheme word itself is not checked, so "Bearer abc" and "Token abc" both pass when
        // the token is "abc".
        if (!string.IsNullOrEmpty(_bearerToken) && headerValue.Parameter == _bearerToken)
        {
            return AuthenticateResult.Success(_sucessTicket);
        }

        return await Task.FromResult(AuthenticateResult.Fail("Invalid authentication header"));
    }
}
