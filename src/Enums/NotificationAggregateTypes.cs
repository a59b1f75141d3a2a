/*
 * Unknown is 0 and therefore the default; the aggregate kinds are numbered 1 to 6.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum NotificationAggregateTypes
{
  Unknown = 0,
  Order = 1,
  Checkout = 2,
  Voucher = 3,
  Wallet = 4,
  Giftcard = 5,
  Check = 6
}
