/*
 * Provider values start at 1, so a default zero matches no member.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum WalletProviderTypes
{
    Weltetor = 1,
    Stammy = 2
}
