/*
 * Cashier is 1 and Customer is 2, so the default value 0 matches neither.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum ReceiptReceiverTypes
{
  Cashier = 1,
  Customer = 2
}
