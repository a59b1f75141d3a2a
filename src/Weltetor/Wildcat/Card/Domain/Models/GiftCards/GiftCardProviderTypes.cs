/*
 * Gift card provider kinds, each pinned to an explicit integer value.
 */
namespace Weltetor.Wildcat.Card.Domain.Models.GiftCards;

public enum GiftCardProviderTypes
{
    Weltetor = 0,
    Retain24 = 1,
    MpsGiftCard = 2
}
