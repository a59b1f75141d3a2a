/*
 * Authorization requirement holding one claim key that a bearer token's claims must contain.
 */
using Microsoft.AspNetCore.Authorization;

namespace Weltetor.Wildcat.Shared.Authentication.AuthorizationHandlers;

public class ClaimsRequirement : IAuthorizationRequirement
{
    public ClaimsRequirement(
        string claim)
    {
        Claim = claim;
    }

    public string Claim { get; }
}
