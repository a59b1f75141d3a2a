/*
 * Values start at 1, so the default value 0 matches no member.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum LoyaltyLineItemTypes
{
  SaleItem = 1,
  SaleModfication = 2,
  SaleModficationAddOnProduct = 3
}
