/*
 * None is 0; Outlet is 1 and Wolt is 2 by implicit numbering.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum DeliveryProviderTypes
{
  None = 0,
  Outlet,
  Wolt
}
