/*
 * Coupon kinds; Unknown is 0 and therefore the default.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum CouponTypes
{
  Unknown = 0,
  Discount = 1,
  Tender = 2
}
