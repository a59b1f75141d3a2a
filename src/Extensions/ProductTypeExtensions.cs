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
        return type switch
        {
            ProductTypes.Deposit or ProductTypes.Charity or
                ProductTypes.VoucherOutdoors or ProductTypes.VoucherIndoors or ProductTypes.VoucherIndoorsOutdoors
                => true,
            _ => false,
        };
    }

    /// <summary>
    /// Determines if the product type is a gift card product type.
    /// </summary>
    /// <returns></returns>
    public static bool IsGiftCardProductType(this ProductTypes type)
    {
        if (type is ProductTypes.GiftCard or ProductTypes.MealGiftCard or ProductTypes.SportsGiftCard)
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
