namespace Weltetor.Wildcat.Shared.Enums;

public enum ProductShareTypes
{
  /// <summary>
  /// The /// text is an ordinary comment, not documentation.
  /// </summary>
  Standard = 0, /// Always Shows in BO
  OutletSpecific = 1 /// Excluded or Included Outlet Specific
}
