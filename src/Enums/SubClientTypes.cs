namespace Weltetor.Wildcat.Shared.Enums;

/// <summary>
/// These are sub-types of clients within each client type. Distinguishing 
/// from others
/// </summary>
public enum SubClientTypes
{
  /// <summary>
  /// Zero is none, not set
  /// </summary>
  None,

  /// <summary>
  /// PayNGo is implicitly 1.
  /// </summary>
  PayNGo,
  PublicApi,
  OnlineOrdering
}
