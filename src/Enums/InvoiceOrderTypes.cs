/*
 * Invoice is 0 and Order is 1 by declaration order.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum InvoiceOrderTypes
{
  Invoice,
  Order
}
