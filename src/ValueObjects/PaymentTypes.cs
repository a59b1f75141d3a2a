/*
 * Payment kinds start at one, so the zero default value matches no member.
 */
namespace Weltetor.Wildcat.Shared.ValueObjects;

public enum PaymentTypes
{
    Full = 1,
    CertainAmount,
    CertainItems
}
