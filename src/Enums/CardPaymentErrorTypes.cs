/*
 * Card payment error kinds with fixed numbers. Unknown is -1 and the rest run from 0 to 26 with no
 * gaps, so a new entry would take 27.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum CardPaymentErrorTypes
{
  /// <summary>
  /// Because Unknown is -1, an unset value (0) reads as Aborted, not Unknown.
  /// </summary>
  Unknown = -1,
  Aborted = 0,
  Busy = 1,
  Cancel = 2,
  DeviceOut = 3,
  InsertedCard = 4,
  InProgress = 5,
  LoggedOut = 6,
  MessageFormat = 7,
  NotAllowed = 8,
  NotFound = 9,
  PaymentRestriction = 10,
  Refusal = 11,
  UnavailableDevice = 12,
  UnavailableService = 13,
  InvalidCard = 14,
  UnreachableHost = 15,
  WrongPIN = 16,
  TransactionUnknown = 17,
  TransactionAbandoned = 18,
  VerificationNotPossible = 19,
  TimeOut = 20,
  Duplicate = 21,
  Weltetor = 22,
  InsufficientBalance = 23,
  AuthorizedReversed = 24,
  PendingReconciliation = 25,
  AuthorizedDuplicate = 26
}
