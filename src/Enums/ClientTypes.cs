/*
 * Implicit values run from Pos 0 to KdsGuest 7, and VirtualPos is pinned at 8. The obsolete
 * members stay in place so these numbers hold.
 */
namespace Weltetor.Wildcat.Shared.Enums
{
  public enum ClientTypes
  {
    Pos,
    [Obsolete("Order ")]
    OrderManager,
    [Obsolete("Please use one of the other KDS enums")]
    Kds,
    Waiter,
    Express,
    KdsMaster,
    KdsKitchen,
    KdsGuest,
    VirtualPos = 8
  }
}
