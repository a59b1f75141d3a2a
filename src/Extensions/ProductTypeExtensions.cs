using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Extensions;

public static class ProductTypeExtensions
{
    /// <summary>
    /// Determines if the product type is a system product type. A system product type is one with a custom or no custom ShortCode and can not be created by the user.
    /// </summary>
    /// <returns></returns>
    public static bool IsSystemProductType(this ProductTypes type)
    {
        // This version's ProductTypes has no system product types (Deposit, Charity, the vouchers).
        return type switch
        {
            _ => false,
        };
    }

    /// <summary>
    /// Determines if the product type is a gift card product type.
    /// </summary>
    /// <returns></returns>
    public static bool IsGiftCardProductType(this ProductTypes type)
    {
        if (type is ProductTypes.GiftCard)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Determines if the product type is a wallet product type.
    /// </summary>
    /// <returns></returns>
    public static bool IsWalletProductType(this ProductTypes type)
    {
        if (type is ProductTypes.Wallet or ProductTypes.StammyWallet)
        {
            return true;
        }

        return false;
    }
}
