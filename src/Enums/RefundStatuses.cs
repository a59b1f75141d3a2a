/*
 * The same first three values as OrderRefundStatuses, with RefundPending added at 3.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum RefundStatuses
{
  NotRefunded,
  PartlyRefunded,
  Refunded,
  RefundPending
}
