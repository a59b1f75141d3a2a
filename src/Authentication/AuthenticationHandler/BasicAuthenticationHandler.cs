/*
 * Authenticates HTTP Basic credentials from the Authorization header. The scheme word must be
 * "Basic" in any letter case, BasicAuthUser splits the parameter into username and password, and
 * IBasicAuthenticationService resolves the user, which BasicAuthUser.IsValidUser must accept. On
 * success the resolved user is stored in HttpContext.Items under "BasicAuthUser", and the
 * principal's name claim is the submitted username. Header problems found before the credentials
 * are read return NoResult, letting other schemes that use the Authorization header try instead.
 */
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text.Encodings.Web;
using Weltetor.Wildcat.Shared.Authentication.Models;
using Weltetor.Wildcat.Shared.Authentication.Services;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Weltetor.Wildcat.Shared.Authentication.AuthenticationHandler;

public class BasicAuthenticationDefaults
{
    /// <summary>
    /// The Http header scheme.
    /// </summary>
    public const string Scheme = "Basic";

    /// <summary>
    /// The Http header value name.
    /// </summary>
    public const string HeaderName = "Authorization";
}

public class BasicAuthenticationHandler : AuthenticationHandler<AuthenticationSchemeOptions>
{
    private readonly IBasicAuthenticationService _authenticationService;

    public BasicAuthenticationHandler(
        IOptionsMonitor<AuthenticationSchemeOptions> options,
        ILoggerFactory logger,
        UrlEncoder encoder,
        ISystemClock clock,
        IBasicAuthenticationService authenticationService)
        : base(options, logger, encoder, clock)
    {
        _authenticationService = authenticationService;
    }

    protected override async Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        if (!Request.Headers.ContainsKey(BasicAuthenticationDefaults.HeaderName))
        {
            return AuthenticateResult.NoResult();
        }

        if (!AuthenticationHeaderValue.TryParse(Request.Headers[BasicAuthenticationDefaults.HeaderName]!, out var headerValue))
        {
            return AuthenticateResult.NoResult();
        }

        if (!BasicAuthenticationDefaults.Scheme.Equals(headerValue.Scheme, StringComparison.OrdinalIgnoreCase))
        {
            return AuthenticateResult.NoResult();
        }

        try
        {
            // A null result means the parameter could not be split into a pair; Key is the
            // username and Value the password, as used in the lookup below.
            var userAndPass = BasicAuthUser.GetUsernameAndPassword(headerValue.Parameter);

            if (userAndPass == null)
            {
                return AuthenticateResult.Fail("Invalid Basic authentication header");
            }

            var basicAuthUser = await _authenticationService.GetUserAsync(userAndPass.Value.Key, userAndPass.Value.Value, Context.RequestAborted);

            if (!BasicAuthUser.IsValidUser(basicAuthUser))
            {
                return AuthenticateResult.Fail("Invalid username or password");
            }

            // Items.Add throws if "BasicAuthUser" is already present, and the catch below turns
            // that into Fail.
            Request.HttpContext.Items.Add("BasicAuthUser", basicAuthUser);

            var authenticationTicket = new AuthenticationTicket(
                new ClaimsPrincipal(
                new ClaimsIdentity([new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name", userAndPass.Value.Key)], Scheme.Name)), Scheme.Name);


            return AuthenticateResult.Success(authenticationTicket);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Basic auth exception");

            return AuthenticateResult.Fail("Invalid");
        }
    }

    /// <summary>
    /// Sets the WWW-Authenticate header naming realm "wildcat" before the base challenge, so
    /// clients receiving the unauthorized response are prompted for Basic credentials.
    /// </summary>
    protected override async Task HandleChallengeAsync(AuthenticationProperties properties)
    {
        Response.Headers.WWWAuthenticate = "Basic realm=\"wildcat\", charset=\"UTF-8\"";

        await base.HandleChallengeAsync(properties);
    }
}
