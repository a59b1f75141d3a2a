/*
 * Authentication provider choices; Firebase is 0, so it is the enum's default value.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum AuthenticationProviders
{
    Firebase = 0,
    None
}
