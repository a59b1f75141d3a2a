namespace Weltetor.Wildcat.Shared.Enums;

public enum ServiceTimeKinds
{
  /// <summary>
  /// None is -1 so that AsSoonAsPossible is 0, the default. AtSpecifiedTime is implicitly 1.
  /// </summary>
  None = -1,
  AsSoonAsPossible = 0, /// ASAP
  AtSpecifiedTime /// Scheduled for later
}
