/*
 * Implicit values from Terminal 0; the obsolete member keeps 1, which holds GiftCards at 2 and
 * every later number in place.
 */
namespace Weltetor.Wildcat.Shared.Enums
{
  public enum CheckPaymentErrorTypes
  {
    Terminal,
    [Obsolete("Mews is no longer supported")]
    Mews,
    GiftCards,
    Wallets,
    Cash,
    Invoice,
    Custom,
    Loyalty,
  }
}
