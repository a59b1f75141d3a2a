/*
 * Product kinds with explicit values from 0 to 17. Some carry a Display attribute with a readable
 * name; for example, MpsGiftCard (9) shows as "MPS Gift Card".
 */
using Weltetor.Wildcat.Shared.Attributes;

namespace Weltetor.Wildcat.Shared.Enums;

public enum ProductTypes
{
  Standard = 0,
  GlassBottle = 1,
  Volume = 2,
  Weight = 3,
  TimeBased = 4,
  [Display(Name = "Gift Card")]
  GiftCard = 5,
  [Display(Name = "Wallet")]
  Wallet = 6,
  MultiProduct = 7,
  [Display(Name = "Retain24 Gift Card")]
  Retain24GiftCard = 8,
  [Display(Name = "MPS Gift Card")]
  MpsGiftCard = 9,
  [Display(Name = "Stammy Wallet")]
  StammyWallet = 10,
  Deposit = 11,
  Charity = 12,
  VoucherOutdoors = 13,
  VoucherIndoors = 14,
  VoucherIndoorsOutdoors = 15,
  MealGiftCard = 16,
  SportsGiftCard = 17
}
