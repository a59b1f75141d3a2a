/*
 * Paper is 1 and Email is 2, so 0 names neither.
 */
namespace Weltetor.Wildcat.Shared.Enums
{
  public enum ReceiptDeliveryTypes
  {
    Paper = 1,
    Email = 2
  }
}
