namespace Weltetor.Wildcat.Shared.Enums;

/// <summary>
/// Local Settings options for outlets
/// </summary>
[Flags]
public enum OutletOptions
{
  /// <summary>
  /// These are Flags with no None member, so 0 means no options are set.
  /// </summary>
  SendSMSToAppUsers = 1 << 0,
  CustomersFetchTableOrders = 1 << 1,
}
