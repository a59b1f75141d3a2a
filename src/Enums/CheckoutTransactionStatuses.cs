/*
 * Explicit values out of order: Received is 6 although it is declared second.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum CheckoutTransactionStatuses
{
  Processing = 0,
  Received = 6,
  Success = 1,
  Refused = 2,
  Cancelled = 3,
  Error = 4,
  ActionRequired = 5
}
