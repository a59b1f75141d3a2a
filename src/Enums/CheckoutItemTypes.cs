/*
 * Kinds of checkout item; SaleProduct is 0 and therefore the default.
 */
namespace Weltetor.Wildcat.Shared.Enums
{
  public enum CheckoutItemTypes
  {
    SaleProduct = 0,
    UpsellProduct = 1
  }
}
