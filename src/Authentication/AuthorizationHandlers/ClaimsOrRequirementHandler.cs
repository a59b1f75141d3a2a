/*
 * Handles OR-style claim checks, where a ClaimsOrRequirement names other authorization policies. A
 * requirement succeeds when the bearer token holds the "superadmin" claim or any claim key that a
 * ClaimsRequirement in any of those policies requires. Policy names are resolved through
 * IAuthorizationPolicyProvider, and the resulting claim lists are kept in a static cache shared by
 * all instances for the life of the process. Context loading fails or defers exactly as in
 * ClaimRequirementHandler, but this handler does not succeed other pending requirements.
 */
using System.Collections.Concurrent;

using Weltetor.Wildcat.Shared.Authentication.HttpContexts;
using Weltetor.Wildcat.Shared.Models.HttpContexts;
using Microsoft.AspNetCore.Authorization;
using Serilog;
using Serilog.Events;

namespace Weltetor.Wildcat.Shared.Authentication.AuthorizationHandlers;

/// <summary>
/// Lists the policy names whose claim requirements are combined with OR; being internal, it is
/// created only inside this assembly.
/// </summary>
internal class ClaimsOrRequirement : IAuthorizationRequirement
{
    public ClaimsOrRequirement(
        params string[] policyNames)
    {
        PolicyNames = policyNames;
    }

    public string[] PolicyNames { get; }
}

public class ClaimsOrRequirementHandler : IAuthorizationHandler
{
    /// <summary>
    /// Entries are never evicted, so a policy whose requirements change after its first lookup
    /// keeps its old claim list, and a name that resolves to no policy is cached as an empty array.
    /// </summary>
    private static readonly ConcurrentDictionary<string, string[]> _policyClaimsCache = new();

    private readonly IHttpContextService _httpContextService;
    private readonly IAuthorizationPolicyProvider _policyProvider;
    private readonly ILogger  _logger;
    private readonly bool     _willLogVerbose;

    public ClaimsOrRequirementHandler(
        IHttpContextService httpContextService,
        IAuthorizationPolicyProvider policyProvider,
        ILogger logger)
    {
        _httpContextService = httpContextService;
        _policyProvider     = policyProvider;
        _logger             = logger;
        _willLogVerbose     = _logger.IsEnabled(LogEventLevel.Verbose);
    }

    public async Task HandleAsync(AuthorizationHandlerContext context)
    {
        var orRequirements = context.PendingRequirements.OfType<ClaimsOrRequirement>().ToArray();

        if (orRequirements.Length == 0)
        {
            return;
        }

        var httpContext = await _httpContextService.GetHttpContextAsync(CancellationToken.None);

        if (httpContext is null)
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
            _logger.Verbose("Got claims for firebase user: {ProviderUserId}, Claims: {ProviderClaims}",
                httpContext.DecodedToken.ProviderUserId, Newtonsoft.Json.JsonConvert.SerializeObject(httpContext.DecodedToken.Claims, Newtonsoft.Json.Formatting.Indented));
        }

        foreach (var orRequirement in orRequirements)
        {
            // Admin bypass
            if (httpContext.DecodedToken.Claims.ContainsKey("superadmin"))
            {
                if (_willLogVerbose)
                {
                    _logger.Verbose("Succeed, user has admin claim.");
                }

                context.Succeed(orRequirement);

                continue;
            }

            // Resolve claims from referenced policies (cached)
            var claims = new List<string>(orRequirement.PolicyNames.Length);

            foreach (var policyName in orRequirement.PolicyNames)
            {
                if (!_policyClaimsCache.TryGetValue(policyName, out var policyClaims))
                {
                    var policy = await _policyProvider.GetPolicyAsync(policyName);

                    // Only ClaimsRequirement entries of the policy count; other requirement kinds
                    // in it are ignored.
                    policyClaims = policy?.Requirements.OfType<ClaimsRequirement>().Select(r => r.Claim).ToArray() ?? [];

                    // When two requests resolve the same name at once, TryAdd keeps the first
                    // value stored, and the other request still uses its own freshly resolved
                    // array for this check.
                    _policyClaimsCache.TryAdd(policyName, policyClaims);
                }

                claims.AddRange(policyClaims);
            }

            if (_willLogVerbose)
            {
                _logger.Verbose("Checking OR claim requirement for policies [{PolicyNames}], resolved claims: [{Claims}]", string.Join(", ", orRequirement.PolicyNames), string.Join(", ", claims));
            }

            // Claims from all policies are flattened into one list, so a policy needing claims x
            // and y is matched by a token holding only y. With no resolved claims at all, Any is
            // false and the requirement fails.
            if (claims.Any(c => httpContext.DecodedToken.Claims.ContainsKey(c)))
            {
                if (_willLogVerbose)
                {
                    _logger.Verbose("Succeed, user has at least one of the required claims.");
                }

                context.Succeed(orRequirement);
            }
            else
            {
                if (_willLogVerbose)
                {
                    _logger.Verbose("Fail, user does not have any of the required claims: [{Claims}]", string.Join(", ", claims));
                }

                context.Fail();
            }
        }
    }
}
