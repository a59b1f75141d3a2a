/*
 * Authorization requirement naming the Basic-auth user whose Name must match exactly.
 */
using Microsoft.AspNetCore.Authorization;

namespace Weltetor.Wildcat.Shared.Authentication.AuthorizationHandlers;

public class UserRequirement : IAuthorizationRequirement
{
    public UserRequirement(string name)
    {
        Name = name;
    }

    public string Name { get; }
}
