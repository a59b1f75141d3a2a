/*
 * Check actions numbered explicitly from 1 to 34 with no gaps, so the default value 0 matches none
 * of them. Blank lines group whole-check actions, item-level actions, payments and Pay'n'Go
 * actions.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum CheckActionTypes
{
  CreateCheck = 1,
  DeleteCheck = 2,
  TicketCheck = 3,
  CreateCollectionTicket = 4,
  PreviewPrintCheck = 5,

  ForwardCheck = 6,
  MergeCheck = 7,
  SplitCheck = 8,
  ChangeCheckDiscount = 9,
  AddCheckItems = 10,
  RemoveCheckItems = 11,
  MergeCheckItems = 12,
  SplitCheckItems = 13,
  MoveCheckItem = 14,
  ChangeCheckItemQuantity = 15,
  ChangeCheckItemProduct = 16,
  ChangeCheckItemPrice = 17,
  UpdateCheckItemKitchenMessage = 18,
  ChangeCheckItemCourse = 19,
  ChangeCheckItemDiscount = 20,
  CalculateCheckItemUnitQuantity = 21,
  ChangeCheckItemUnitQuantity = 22,
  CreateMultiProduct = 23,

  /// <summary>
  /// The payment actions take 24 to 26, right after the item actions.
  /// </summary>
  CheckPayment = 24,
  PosCheckPayment = 25,
  ExpressCheckPayment = 26,

  // Pay'n'Go
  PayNGoPreviewPrintCheck = 27,
  PayNGoCheckPayment = 28,
  PayNGoSplitCheck = 29,
  PayNGoMergeCheck = 30,
  PayNGoDeleteCheck = 31,
  PayNGoMoveCheckItem = 32,
  /// <summary>
  /// Numbered 33 within the Pay'n'Go run, although its name has no PayNGo prefix.
  /// </summary>
  UpdateCheckItemModification = 33,
  PayNGoOriginalCheckPaymentCompleted = 34
}
