/*
 * Flag set of sales channels; values combine bitwise, so Pos|Wallet is 17.
 */
using System;

namespace Weltetor.Wildcat.Shared.Models.Discounts;

[Flags]
public enum DiscountAvailabilities
{
    None = 0,
    Pos = 1,
    Express = 2,
    OrderApp = 4,
    OrderWeb = 8,
    Wallet = 16,
    GiftCard = 32,
}
