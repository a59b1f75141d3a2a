using System;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Extensions;

public static class PaymentMethodTypeExtensions
{
    /// <summary>
    /// Determines if PaymentMethodType is valid.
    /// </summary>
    /// <returns></returns>
    public static bool IsValid(this PaymentMethodTypes type)
    {
        // IsDefined rejects numbers with no named member, and None is rejected on top of that.
        return Enum.IsDefined(typeof(PaymentMethodTypes), type) && type != PaymentMethodTypes.None;
    }

    /// <summary>
    /// Determines if PaymentMethodType is a system payment method type. A system payment method type is one with a custom or no custom ShortCode and can not be created by the user.
    /// </summary>
    /// <returns></returns>
    public static bool IsSystemPaymentType(this PaymentMethodTypes type)
    {
        // Membership here is separate from the gift card and wallet checks below; a type added to
        // those lists is not added here by itself.
        return type switch
        {
            PaymentMethodTypes.GiftCards or PaymentMethodTypes.Wallet or PaymentMethodTypes.Retain24GiftCard or PaymentMethodTypes.MpsGiftCard or PaymentMethodTypes.Manual or PaymentMethodTypes.Como or PaymentMethodTypes.StammyWallet => true,
            _ => false,
        };
    }

    /// <summary>
    /// Determines if PaymentMethodType is a gift card payment method type.
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static bool IsGiftCardPaymentType(this PaymentMethodTypes type)
    {
        return type switch
        {
            PaymentMethodTypes.GiftCards or PaymentMethodTypes.Retain24GiftCard or PaymentMethodTypes.MpsGiftCard => true,
            _ => false,
        };
    }

    /// <summary>
    /// Determines if PaymentMethodType is a wallet payment method type.
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static bool IsWalletPaymentType(this PaymentMethodTypes type)
    {
        if (type is PaymentMethodTypes.Wallet or PaymentMethodTypes.StammyWallet)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Determines if PaymentMethodType is allowed to be used for an alternate payment method.
    /// To be used to check against when trying to get or assign an alternate payment method to order.
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static bool IsAllowedAlternatePaymentType(this PaymentMethodTypes type)
    {
        // MpsGiftCard and StammyWallet are left out here even though they count as gift card and
        // wallet types above.
        if (type is PaymentMethodTypes.GiftCards or PaymentMethodTypes.Wallet or PaymentMethodTypes.Retain24GiftCard or PaymentMethodTypes.Nets or PaymentMethodTypes.SwedbankPay)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Determines if PaymentMethodType is a third party payment method type.
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static bool IsThirdPartyPaymentType(this PaymentMethodTypes type)
    {
        return type switch
        {
            PaymentMethodTypes.Adyen or
            PaymentMethodTypes.Mews or
            PaymentMethodTypes.Deliverect or
            PaymentMethodTypes.Nets or
            PaymentMethodTypes.SwedbankPay => true,
            _ => false,
        };
    }

    /// <summary>
    /// Determines if PaymentMethodType is a loyalty payment method type.
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static bool IsLoyaltyPaymentType(this PaymentMethodTypes type)
    {
        if (type is PaymentMethodTypes.Como)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Determines if PaymentMethodType is allowed to be used for checkout payments.
    /// To be used to check against when trying to get a checkout payment method to order.
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static bool IsCheckoutPaymentAllowedType(this PaymentMethodTypes type)
    {
        if (type is PaymentMethodTypes.Adyen or PaymentMethodTypes.Invoice)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Determines if PaymentMethodType is allowed to have a custom name.
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static bool IsDisplayNameAllowedPaymentType(this PaymentMethodTypes type)
    {
        if (type is PaymentMethodTypes.Retain24GiftCard or PaymentMethodTypes.MpsGiftCard)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Determines if PaymentMethodType has sub payment support.
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static bool HasSubPaymentSupport(this PaymentMethodTypes type)
    {
        // The same four types as the terminal check, listed in another order; the two lists are
        // kept apart.
        return type switch
        {
            PaymentMethodTypes.Adyen or PaymentMethodTypes.Nets or PaymentMethodTypes.SwedbankPay or PaymentMethodTypes.Surfboard => true,
            _ => false,
        };
    }

    /// <summary>
    /// Determines if PaymentMethodType is a terminal based payment method type.
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static bool IsTerminalBasedPaymentType(this PaymentMethodTypes type)
    {
        return type switch
        {
            PaymentMethodTypes.Adyen or PaymentMethodTypes.Nets or PaymentMethodTypes.Surfboard or PaymentMethodTypes.SwedbankPay => true,
            _ => false,
        };
    }

    /// <summary>
    /// Determines in tip is allowed with PaymentMethodType
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static bool IsTipAllowedPaymentType(this PaymentMethodTypes type)
    {
        // Only these three types allow tips; every other value, including None, gives false.
        return type switch
        {
            PaymentMethodTypes.Invoice or PaymentMethodTypes.Mews or PaymentMethodTypes.Maitres => true,
            _ => false,
        };
    }
}
