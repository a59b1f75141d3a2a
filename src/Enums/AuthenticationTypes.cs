/*
 * Credential kinds numbered from 1, so the default value 0 matches no member.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum AuthenticationTypes
{
    Pin = 1,
    Rfid,
    Magstripe
}
