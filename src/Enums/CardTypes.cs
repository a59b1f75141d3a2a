/*
 * GiftCard is 0 and therefore the default value; Wallet follows as 1.
 */
namespace Weltetor.Wildcat.Shared.Enums
{
  public enum CardTypes
  {
    GiftCard = 0,
    Wallet
  }
}
