/*
 * Two wallet number kinds; the default value zero is Physical.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum WalletNumberTypes
{
    Physical,
    Virtual
}
