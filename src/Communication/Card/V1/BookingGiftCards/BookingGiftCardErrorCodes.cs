/*
 * Holds a fixed Guid error identifier, parsed once when the class is first used.
 */
namespace Weltetor.Wildcat.Shared.Communication.Card.V1.BookingGiftCards;

public static class BookingGiftCardErrorCodes
{
    public static readonly Guid DeadlinePassedWithoutDebit = Guid.Parse("84991254-77ac-4b6f-840a-e9f630d6d9be");
}
