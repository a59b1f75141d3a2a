/*
 * Rejected is -1, below Pending 0, which is the default.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum DeliveryStatuses
{
  Rejected = -1,
  Pending = 0,
  Received = 1,
  ReadyForPickup = 2,
  PickedUp = 3,
  Delivered = 4
}
