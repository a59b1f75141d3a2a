/*
 * NotRefunded is 0 and therefore the default, then PartlyRefunded 1 and Refunded 2.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum OrderRefundStatuses
{
  NotRefunded,
  PartlyRefunded,
  Refunded
}
