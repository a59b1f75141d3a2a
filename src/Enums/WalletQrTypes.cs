/*
 * QR kinds are numbered 1 to 3, so zero matches no member.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum WalletQrTypes
{
    Wallet = 1,
    Use = 2,
    TopUp = 3
}
