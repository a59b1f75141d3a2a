/*
 * Payment methods with explicit values from 0 to 24 and no gaps, with None 0 as the default.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum PaymentMethodTypes
{
  None = 0,
  Custom = 1,
  Adyen = 2,
  Cash = 3,
  Rounding = 4,
  Tip = 5,
  Invoice = 6,
  Cashback = 7,
  /// <summary>
  /// It stays declared despite being obsolete, so value 8 remains reserved.
  /// </summary>
  [Obsolete("Mews is no longer used")]
  Mews = 8,
  GiftCards = 9,
  External = 10,
  Deliverect = 11,
  Wallet = 12,
  Retain24GiftCard = 13,
  Nets = 14,
  MpsGiftCard = 15,
  Manual = 16,
  Como = 17,
  StammyWallet = 18,
  Surfboard = 19,
  Maitres = 20,
  PrePayment = 21,
  Simulated = 22,
  CurrencyDifference = 23,
  SwedbankPay = 24
}
