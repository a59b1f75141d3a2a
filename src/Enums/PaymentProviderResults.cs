/*
 * Implicit values run from Completed 0 to Received 3.
 */
namespace Weltetor.Wildcat.Shared.Enums
{
  public enum PaymentProviderResults
  {
    Completed,
    ActionRequired,
    Refused,
    Received
  }
}
