namespace Weltetor.Wildcat.Shared.Enums;

/// <summary>
/// There is no zero member, so a default value prints as 0 and matches no named status.
/// </summary>
[Flags]
public enum LicenseStatus
{
  /// <summary>
  /// Valid (1)
  /// </summary>
  Valid =      1 << 0,
  /// <summary>
  /// Terminated (2)
  /// </summary>
  Terminated = 1 << 1,
  /// <summary>
  /// Extended (4)
  /// </summary>
  Extended =   1 << 2,
  /// <summary>
  /// Expired (8)
  /// </summary>
  Expired =    1 << 3
}
