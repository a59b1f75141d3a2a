/*
 * Metadata type keys whose values equal their own identifiers through nameof, so every value is
 * spelled exactly like the member name, case included.
 */
namespace Weltetor.Wildcat.Shared.Constants;

public static class MetadataTypes
{

  /// <summary>
  /// The value is "Giftcard" with a lowercase c, unlike "ProductGiftCard" below; a plain string ==
  /// comparison is case-sensitive, so the spelling must match.
  /// </summary>
  public const string Giftcard = nameof(Giftcard);
  public const string ICoupon = nameof(ICoupon);
  public const string Loyalty = nameof(Loyalty);
  public const string Maitres = nameof(Maitres);
  public const string Omniboost = nameof(Omniboost);
  public const string PaymentProvider = nameof(PaymentProvider);
  public const string Split = nameof(Split);
  public const string Wallet = nameof(Wallet);
  public const string StammyWallet = nameof(StammyWallet);

  public const string Invoice = nameof(Invoice);
  public const string TableReservation = nameof(TableReservation);

  public const string IntegrationPayment = nameof(IntegrationPayment);

  public const string GuestGroup = nameof(GuestGroup);
  public const string PreOrder = nameof(PreOrder);
  /// <summary>
  /// The text "Company" is the same as DatabaseCollection.Company, although the two constants live
  /// in separate classes.
  /// </summary>
  public const string Company = nameof(Company);
  public const string GiftProducts = nameof(GiftProducts);
  public const string ProductGiftCard = nameof(ProductGiftCard);

}
