/*
 * Percentage is 0 and Currency is 1, the same numbers that CouponBenefitTypes uses.
 */
namespace Weltetor.Wildcat.Shared.Enums
{
  public enum DiscountTypes
  {
    Percentage = 0,
    Currency = 1,
  }
}
