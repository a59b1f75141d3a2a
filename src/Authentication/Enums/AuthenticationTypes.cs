/*
 * Pin starts at 1, so default(AuthenticationTypes) is 0, which has no name.
 */
namespace Weltetor.Wildcat.Shared.Authentication.Enums;

public enum AuthenticationTypes
{
    Pin = 1,
    Rfid,
    Magstripe
}
