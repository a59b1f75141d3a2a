namespace Weltetor.Wildcat.Shared.Enums
{
  public enum ProductGroupTypes
  {
    /// <summary>
    /// Values 3 to 5 are still defined, but their comments point to Product.Type instead.
    /// </summary>
    Standard = 0,
    GiftCard = 1,
    Wallet = 2,
    Retain24GiftCard = 3, //Please use Product.Type = Retain24GiftCard
    MpsGiftCard = 4, // Please use Product.Type = MpsGiftCard
    StammyWallet = 5, //, Please use Product.Type = StammyWallet
  }
}
