/*
 * Picks the principal that admission control partitions on: a bearer-authenticated principal
 * stored in the request items when present, otherwise the request's own user.
 * AuthenticateBearerAsync must run before Of for a bearer token to count, and it only writes that
 * item, leaving context.User unchanged.
 */
using System.Security.Claims;

using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Net.Http.Headers;

namespace Weltetor.Wildcat.Shared.RateLimiting.Admission;

public static class AdmissionPrincipal
{
    public const string BearerScheme = "Bearer";

    private const string ItemKey = "Weltetor.AdmissionPrincipal";

    public static ClaimsPrincipal? Of(HttpContext context)
    {
        return context.Items.TryGetValue(ItemKey, out object? principal) && principal is ClaimsPrincipal authenticated ? authenticated: context.User;
    }

    public static async Task AuthenticateBearerAsync(HttpContext context)
    {
        // Skips when a user is already signed in or the Authorization header lacks the
        // case-insensitive "Bearer " prefix.
        if (context.User?.Identity?.IsAuthenticated==true || !context.Request.Headers[HeaderNames.Authorization].ToString()
            .StartsWith($"{BearerScheme} ", StringComparison.OrdinalIgnoreCase))
        {
            return;
        }

        IAuthenticationSchemeProvider? schemes = context.RequestServices?.GetService<IAuthenticationSchemeProvider>();

        if (schemes==null || await schemes.GetSchemeAsync(BearerScheme)==null)
        {
            return;
        }

        AuthenticateResult result = await context.AuthenticateAsync(BearerScheme);

        if (result.Succeeded)
        {
            // Only a success is stored; on failure Of falls back to context.User.
            context.Items[ItemKey] = result.Principal;
        }
    }
}
