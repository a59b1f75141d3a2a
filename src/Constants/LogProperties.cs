namespace Weltetor.Wildcat.Shared.Constants;
/// <summary>
/// The value differs in case from ClientHeaders.ExcludeLogs, so the two are not interchangeable.
/// </summary>
public static class LogProperties
{
  /// <summary>
  /// Exclude Log
  /// </summary>
  public const string ExcludeLogs = "ExcludeLogs";
}
