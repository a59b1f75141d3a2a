/*
 * Firebase is explicitly 0, so it is the default value; None is 1 and ApiToken is 2.
 */
namespace Weltetor.Wildcat.Shared.Authentication.Enums;

public enum AuthenticationProviders
{
    Firebase = 0,
    None,
    ApiToken
}
