/*
 * No values are given, so the members number from 0 (PreviousOrders) to 9 (AirportLounge) in
 * declaration order.
 */
namespace Weltetor.Wildcat.Shared.Enums
{
  public enum ActionTypes
  {
    PreviousOrders,
    PaymentTerminalsModal,
    PaymentTerminal,
    Ticket,
    PrintPreview,
    Cash,
    OpenCashBox,
    WayOfPayment,
    WayOfPaymentModal,
    AirportLounge
  }
}
