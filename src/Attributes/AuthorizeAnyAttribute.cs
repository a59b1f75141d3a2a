/*
 * Authorizes a controller or action by building a one-off policy with a single ClaimsOrRequirement
 * that carries the attribute's policy names. It checks that policy for the current user through
 * the registered IAuthorizationService. On failure, authenticated users get a forbid result and
 * anonymous users a challenge.
 */
using Weltetor.Wildcat.Shared.Authentication.AuthorizationHandlers;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;

namespace Weltetor.Wildcat.Shared.Attributes;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
public class AuthorizeAnyAttribute : Attribute, IAsyncAuthorizationFilter
{
    private readonly string[] _policies;

    public AuthorizeAnyAttribute(params string[] policies)
    {
        _policies = policies;
    }

    public async Task OnAuthorizationAsync(AuthorizationFilterContext context)
    {
        var authorizationService = context.HttpContext.RequestServices.GetRequiredService<IAuthorizationService>();

        // An empty scheme list adds no authentication schemes, so the policy is judged against the
        // user already on the request.
        var policy = new AuthorizationPolicyBuilder([])
            .AddRequirements(new ClaimsOrRequirement(_policies))
            .Build();

        var authResult = await authorizationService.AuthorizeAsync(context.HttpContext.User, policy);

        if (!authResult.Succeeded)
        {
            // Setting Result short-circuits the pipeline; on success it stays unset and the action
            // runs.
            context.Result = context.HttpContext.User.Identity?.IsAuthenticated == true
                ? new ForbidResult()
                : new ChallengeResult();
        }
    }
}
