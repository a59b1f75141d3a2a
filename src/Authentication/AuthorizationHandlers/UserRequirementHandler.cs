/*
 * Decides UserRequirement entries for Basic-auth requests by comparing each required name with the
 * Name of the BasicAuthUser on the request context, which it loads through IHttpContextService. A
 * missing context fails authorization, and a context of another type leaves all requirements
 * undecided. After the name checks, every other pending requirement succeeds, except that a
 * DenyAnonymousAuthorizationRequirement fails when the context carries no user.
 */
using Weltetor.Wildcat.Shared.Authentication.HttpContexts;
using Weltetor.Wildcat.Shared.Models.HttpContexts;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Authorization.Infrastructure;
using Serilog;
using Serilog.Events;

namespace Weltetor.Wildcat.Shared.Authentication.AuthorizationHandlers;

public class UserRequirementHandler : IAuthorizationHandler
{
    private readonly IHttpContextService _httpContextService;
    private readonly ILogger                   _logger;
    private readonly bool                      _willLogVerbose;

    public UserRequirementHandler(
        IHttpContextService httpContextService,
        ILogger             logger)
    {
        _httpContextService = httpContextService;
        _logger             = logger;
        _willLogVerbose = _logger.IsEnabled(LogEventLevel.Verbose);
    }

    public async Task HandleAsync(AuthorizationHandlerContext context)
    {
        var userRequirements = context.PendingRequirements.OfType<UserRequirement>().ToArray();

        if (userRequirements.Length == 0)
        {
            return;
        }

        var httpContext = await _httpContextService.GetHttpContextAsync(CancellationToken.None);

        if (httpContext == null)
        {
            context.Fail();

            return;
        }

        if (httpContext.Type != HttpContextTypes.BasicAuth)
        {
            return;
        }

        // Computed once and reused by both loops below.
        var containsUser = httpContext.BasicAuthUser != null;

        foreach(var userRequirement in userRequirements)
        {
            if (_willLogVerbose)
            {
                _logger.Verbose("Checking user requirement: {RequirementUser}", userRequirement.Name);
            }

            if(! containsUser)
            {
                if (_willLogVerbose)
                {
                    _logger.Verbose("Fail, no user match found.");
                }

                context.Fail();
            }
            else if(httpContext.BasicAuthUser.Name == userRequirement.Name)
            {
                if (_willLogVerbose)
                {
                    _logger.Verbose("Succeed, user requirement {RequirementUser} is valid", userRequirement.Name);
                }

                context.Succeed(userRequirement);
            }
            else
            {
                if (_willLogVerbose)
                {
                    _logger.Verbose("Fail, user {ActualUser} does not match user {RequirementUser}.", httpContext.BasicAuthUser.Name, userRequirement.Name);
                }

                context.Fail();
            }
        }

        // Succeed all non-UserRequirement requirements
        foreach(var requirement in context.PendingRequirements.Where(i => i is not UserRequirement))
        {
            // Requirements denying anonymous access need a real authenticated user.
            if (requirement is DenyAnonymousAuthorizationRequirement && !containsUser)
            {
                context.Fail();

                continue;
            }

            if (_willLogVerbose)
            {
                _logger.Verbose("Succeed, requirement {RequirementTypeName} is valid", requirement.GetType().Name);
            }

            // Any other requirement type, including ones aimed at other handlers, is marked
            // satisfied here once the context is Basic auth.
            context.Succeed(requirement);
        }
    }
}
