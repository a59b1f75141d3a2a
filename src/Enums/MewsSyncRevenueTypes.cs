/*
 * Marked Obsolete, so any use warns; the values are None 0, ZReports 1 and Orders 2.
 */
namespace Weltetor.Wildcat.Shared.Enums;

[Obsolete("Mews is no longer supported")]
public enum MewsSyncRevenueTypes
{
  None = 0,
  ZReports = 1,
  Orders = 2
}
