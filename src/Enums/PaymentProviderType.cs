/*
 * None is -1, so the default value 0 is the first provider rather than None.
 */
namespace Weltetor.Wildcat.Shared.Enums
{
  public enum PaymentProviderType
  {
    None = -1,
    Adyen = 0,
    External = 1,
    Surfboard = 2,
    Simulated = 3
  }
}
