/*
 * Durations in whole seconds as long constants. For example, Secs24Hours is 24 × 3600 = 86400 and
 * Secs365Days is 365 × 86400 = 31536000.
 */
namespace Weltetor.Wildcat.Shared.Constants;

public static class TimeConstants
{
  public const long Secs60 = 60;
  public const long Secs2Mins = 120;
  public const long Secs5Mins = 300;
  public const long Secs10Mins = 600;
  public const long Secs30Mins = 1800;
  public const long Secs60Mins = 3600;
  public const long Secs24Hours = 86400;
  public const long Secs7Days = 604800;
  public const long Secs30Days = 2592000;
  public const long Secs365Days = 31536000;
}
