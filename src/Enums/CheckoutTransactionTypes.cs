namespace Weltetor.Wildcat.Shared.Enums;

/// <summary>
/// CancelOrRefund = 3 sits between Action and the separate Cancel and Refund values.
/// </summary>
public enum CheckoutTransactionTypes
{
  Authorize = 0,

  Capture = 1,

  Action = 2,

  CancelOrRefund = 3,

  Cancel = 4, //Do not use this value from code, it will confuse

  Refund = 5, //Do not use this value from code, it will confuse

  AdjustAuthorization = 6,
}
