/*
 * Decides ClaimsRequirement entries for bearer-token requests. It loads the request context
 * through IHttpContextService and succeeds each requirement when the decoded token's claims
 * contain the required key or the "superadmin" key. A missing context or missing decoded token
 * fails the whole authorization, while a context of another type leaves every requirement
 * undecided for other handlers. After the claim checks it succeeds every remaining pending
 * requirement except ClaimsRequirement and ClaimsOrRequirement entries, leaving the latter to
 * ClaimsOrRequirementHandler.
 */
using Weltetor.Wildcat.Shared.Authentication.HttpContexts;
using Weltetor.Wildcat.Shared.Models.HttpContexts;
using Microsoft.AspNetCore.Authorization;
using Serilog;
using Serilog.Events;

namespace Weltetor.Wildcat.Shared.Authentication.AuthorizationHandlers;

public class ClaimRequirementHandler : IAuthorizationHandler
{
    private readonly IHttpContextService       _httpContextService;
    private readonly ILogger                   _logger;
    private readonly bool                      _willLogVerbose;

    public ClaimRequirementHandler(
        IHttpContextService httpContextService,
        ILogger logger)
    {
        _httpContextService = httpContextService;
        _logger             = logger;
        // Read once at construction, so the claim serialization below is skipped entirely when
        // verbose logging is off; this instance does not pick up a later change in log level.
        _willLogVerbose = _logger.IsEnabled(LogEventLevel.Verbose);
    }

    public async Task HandleAsync(AuthorizationHandlerContext context)
    {
        var claimsRequirements = context.PendingRequirements.OfType<ClaimsRequirement>().ToArray();

        if (claimsRequirements.Length == 0)
        {
            return;
        }

        var httpContext = await _httpContextService.GetHttpContextAsync(CancellationToken.None);

        if (httpContext == null)
        {
            context.Fail();

            return;
        }

        if (httpContext.Type != HttpContextTypes.BearerToken)
        {
            return;
        }

        if (httpContext.DecodedToken is null)
        {
            context.Fail();

            return;
        }

        if (_willLogVerbose)
        {
            _logger.Verbose("Got claims for firebase user: {ProviderUserId}, Claims: {ProviderClaims}", httpContext.DecodedToken.ProviderUserId, Newtonsoft.Json.JsonConvert.SerializeObject(httpContext.DecodedToken.Claims, Newtonsoft.Json.Formatting.Indented));
        }

        foreach(var claimsRequirement in claimsRequirements)
        {
            if (_willLogVerbose)
            {
                _logger.Verbose("Checking claim requirement: {RequirementClaim}", claimsRequirement.Claim);
            }

            // Only the presence of a key is tested, not its value, so a token holding "superadmin"
            // satisfies every claim requirement.
            if (httpContext.DecodedToken.Claims.ContainsKey("superadmin"))
            {
                if (_willLogVerbose)
                {
                    _logger.Verbose("Succeed, user has admin claim.");
                }

                context.Succeed(claimsRequirement);
            }
            else if (httpContext.DecodedToken.Claims.ContainsKey(claimsRequirement.Claim))
            {
                if (_willLogVerbose)
                {
                    _logger.Verbose("Succeed, user has {RequirementClaim} claim.", claimsRequirement.Claim);
                }

                context.Succeed(claimsRequirement);
            }
            else
            {
                if (_willLogVerbose)
                {
                    _logger.Verbose("Fail, user does not have {RequirementClaim} claim.", claimsRequirement.Claim);
                }

                // Fail marks the whole context as failed, so a single missing claim denies access
                // even if other requirements succeed.
                context.Fail();
            }
        }

        // Succeed all requirements that are neither ClaimsRequirement nor ClaimsOrRequirement
        foreach(var requirement in context.PendingRequirements.Where(i => i is not ClaimsRequirement and not ClaimsOrRequirement))
        {
            if (_willLogVerbose)
            {
                _logger.Verbose("Succeed, requirement {RequirementTypeName} is valid", requirement.GetType().Name);
            }

            context.Succeed(requirement);
        }
    }
}
