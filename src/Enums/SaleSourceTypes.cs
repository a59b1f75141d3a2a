namespace Weltetor.Wildcat.Shared.Enums;

/// <summary>
/// The evaluation type of sale 
/// </summary>
public enum SaleSourceTypes
{
  /// <summary>
  /// An explicit value that are given, this should be supported first
  /// </summary>
  Static = 0,
  /// <summary>
  /// These are dynamic value that comes from evaluation or combinations of operations formulation, this will be supported after Static
  /// </summary>
  Dynamic = 1
}
