/*
 * Authenticates requests signed with an HMAC. HmacValidationService checks the
 * X-Server-Authorization-Hmac-Sha256 header value against the request, using the configured
 * Deliverect HMAC key. The constructor reads the key and builds a single success ticket once, and
 * both are shared by every request this handler instance serves. Only a missing header gives
 * NoResult; a malformed header, a missing key or a signature mismatch all Fail with the same
 * message.
 */
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text;
using System.Text.Encodings.Web;
using Weltetor.Wildcat.Shared.Authentication.Services.Hmac;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Weltetor.Wildcat.Shared.Authentication.AuthenticationHandler.Deliverect;

public class DeliverectHmacAuthenticationDefaults
{
    /// <summary>
    /// The Http header scheme.
    /// </summary>
    public const string Scheme = "DeliverectHmac";

    /// <summary>
    /// The Http header value name.
    /// </summary>
    public const string HeaderName = "X-Server-Authorization-Hmac-Sha256";
}

public class DeliverectHmacAuthenticationHandler : AuthenticationHandler<AuthenticationSchemeOptions>
{
    private readonly string?              _deliverectHmacKey;
    private readonly AuthenticationTicket _sucessTicket;

    public DeliverectHmacAuthenticationHandler(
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

        // The key may be null when DeliverectCredentials is not configured; construction still
        // succeeds, and every request carrying the header then fails below.
        _deliverectHmacKey = authenticationOptions.Value.DeliverectCredentials?.HmacKey;

        // The principal's name claim and authentication type are both the scheme constant, so all
        // requests authenticated here share one identity.
        _sucessTicket = new AuthenticationTicket(
            new ClaimsPrincipal(
                new ClaimsIdentity([new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name", DeliverectHmacAuthenticationDefaults.Scheme)], DeliverectHmacAuthenticationDefaults.Scheme)),
            DeliverectHmacAuthenticationDefaults.Scheme);
    }

    protected override async Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        if (!Request.Headers.ContainsKey(DeliverectHmacAuthenticationDefaults.HeaderName))
        {
            return AuthenticateResult.NoResult();
        }

        if (!AuthenticationHeaderValue.TryParse(Request.Headers[DeliverectHmacAuthenticationDefaults.HeaderName]!, out var headerValue))
        {
            return AuthenticateResult.Fail("Invalid authentication header");
        }

        // Checked per request rather than in the constructor, so a missing key rejects only
        // requests that present the header.
        if (string.IsNullOrWhiteSpace(_deliverectHmacKey))
        {
            return AuthenticateResult.Fail("Invalid authentication header");
        }

        // The key string is converted to its UTF-8 bytes and passed along with the full header
        // text.
        if (await HmacValidationService.IsHmacValidAsync(Request, Encoding.UTF8.GetBytes(_deliverectHmacKey), headerValue.ToString()))
        {
            return AuthenticateResult.Success(_sucessTicket);
        }

        return await Task.FromResult(AuthenticateResult.Fail("Invalid authentication header"));
    }
}
