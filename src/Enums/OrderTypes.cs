/*
 * Default is 0; the other order kinds take explicit values from 1 to 6.
 */
namespace Weltetor.Wildcat.Shared.Enums
{
  public enum OrderTypes
  {
    Default = 0,
    PreOrder = 1,
    PreOrderLink = 2,
    GroupPreOrder = 3,
    Refund = 4,
    PartialRefund = 5,
    GiftProducts = 6
  }
}
