/*
 * Explicit values out of order: Authorized is 5 although it is declared between Processing 0 and
 * Completed 1.
 */
namespace Weltetor.Wildcat.Shared.Enums
{
  public enum CheckPaymentStatuses
  {
    None = -1,
    Processing = 0,
    Authorized = 5,
    Completed = 1,
    Error = 2,
    WeltetorError = 3,
    Cancelled = 4
  }
}
