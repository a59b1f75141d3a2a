/*
 * None is 0, Physical 1 and Virtual 2.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum PaymentMethodTypeIdTypes
{
  None = 0,
  Physical = 1,
  Virtual = 2
}
