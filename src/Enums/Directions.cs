namespace Weltetor.Wildcat.Shared.Enums;

/// <summary>
/// As from perspective of Weltetor
/// </summary>
public enum Directions
{
  /// <summary>
  /// Unknown = 0 is the default, and Export and Import are implicitly 1 and 2.
  /// </summary>
  Unknown = 0,

  /// <summary>
  /// From Weltetor to X
  /// </summary>
  Export,

  /// <summary>
  /// From X to Weltetor
  /// </summary>
  Import,
}
