/*
 * Gift card kinds; Value is zero, so it is the default.
 */
namespace Weltetor.Wildcat.Card.Domain.Models.GiftCards;

public enum GiftCardTypes
{
    Value = 0,
    Product = 1
}
