/*
 * Unknown is 0, so an unset value reads as Unknown.
 */
namespace Weltetor.Wildcat.Shared.Enums
{
  public enum CashBoxActionTypes
  {
    Unknown = 0,
    OpenCashBox = 1,
    CloseCashBox = 2
  }
}
