/*
 * Authenticates a request from a token in the Access-Token header. The header text must be a GUID,
 * which is looked up through IApiTokenArchiveRepository, and a found, enabled record becomes a
 * principal. Absent or malformed headers return NoResult so other registered schemes can still
 * authenticate the request, while an unknown or disabled token is an explicit Fail. Any exception,
 * including one from the repository lookup, is logged and reported as Fail with the message
 * "Invalid".
 */
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text.Encodings.Web;
using Weltetor.Wildcat.Shared.Models.ApiTokens;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Weltetor.Wildcat.Shared.Authentication.AuthenticationHandler;

public class ApiTokenAuthenticationDefaults
{
    /// <summary>
    /// The Http header scheme.
    /// </summary>
    public const string Scheme = "ApiToken";

    /// <summary>
    /// The Http header value name.
    /// </summary>
    public const string HeaderName = "Access-Token";
}

public class ApiTokenAuthenticationHandler : AuthenticationHandler<AuthenticationSchemeOptions>
{
    private readonly IApiTokenArchiveRepository _apiTokenArchiveRepository;

    public ApiTokenAuthenticationHandler(
        IOptionsMonitor<AuthenticationSchemeOptions> options,
        ILoggerFactory                               logger,
        UrlEncoder                                   encoder,
        ISystemClock                                 clock,
        IApiTokenArchiveRepository apiTokenArchiveRepository)
        : base(options, logger, encoder, clock)
    {
        _apiTokenArchiveRepository = apiTokenArchiveRepository;
    }

    protected override async Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        try
        {
            if (!Request.Headers.ContainsKey(ApiTokenAuthenticationDefaults.HeaderName))
            {
                return AuthenticateResult.NoResult();
            }

            if (!AuthenticationHeaderValue.TryParse(Request.Headers[ApiTokenAuthenticationDefaults.HeaderName]!, out var headerValue))
            {
                return AuthenticateResult.NoResult();
            }

            // ToString gives the scheme followed by the parameter when one exists, so a value like
            // "ApiToken <guid>" becomes text that Guid.TryParse rejects; the header must carry the
            // bare GUID.
            var token = headerValue.ToString();

            if (string.IsNullOrWhiteSpace(token))
            {
                return AuthenticateResult.NoResult();
            }

            if (!Guid.TryParse(token, out var accessToken))
            {
                return AuthenticateResult.NoResult();
            }

            // The lookup receives the request's abort token; if it throws on cancellation, that
            // lands in the catch below and ends as Fail.
            var model = await _apiTokenArchiveRepository.GetByAccessTokenAsync(accessToken, Context.RequestAborted);

            if (model == null)
            {
                return AuthenticateResult.Fail("Token not found");
            }

            if (model.IsDisabled)
            {
                return AuthenticateResult.Fail("Token is disabled");
            }

            // The name falls back to the record Id when the stored name is null, empty or
            // whitespace, so the name claim carries the Id text in that case.
            var name = string.IsNullOrWhiteSpace(model.Name)
                ? model.Id.ToString()
                : model.Name;

            // The identity's authentication type and the ticket both use this handler's registered
            // scheme name, and the nameidentifier claim carries the record Id.
            return AuthenticateResult.Success(
                new AuthenticationTicket(
                    new ClaimsPrincipal(new ClaimsIdentity(
                        new List<Claim>
                        {
                            new("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier", model.Id.ToString()),
                            new("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name", name),
                        },
                        Scheme.Name)),
                    Scheme.Name));
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Api token auth exception");

            return AuthenticateResult.Fail("Invalid");
        }
    }
}
