/*
 * An order originates either from Checkout (0, the default) or from Check (1).
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum OrderCreatedFromTypes
{
  Checkout = 0,
  Check = 1
}
