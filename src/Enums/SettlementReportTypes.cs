/*
 * Values start at 1, so the default value 0 names no report type.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum SettlementReportTypes
{
  Adyen = 1,
  Surfboard = 2
}
