namespace Weltetor.Wildcat.Shared.Enums
{
  /// <summary>
  /// Declaration order does not match numeric order: Received = 7 sits between Processing = 2 and
  /// Authorized = 3, so range checks on the numbers do not follow the listed lifecycle.
  /// </summary>
  public enum CheckoutStatuses
  {
    Error = -2, //Any error encountered during the checkout process
    Canceled = -1, //When a customer cancel an order
    Created = 0, //Initial Value
    Ready = 1, //Initial request on Adyen Pre-Authorized
    Processing = 2, //Initial request on Adyen Pre-Authorized
    Received = 7, //Added by our API after a successful response from Adyen
    Authorized = 3,//Adyen Pre-Authorized
    Captured = 4,//Z Pre-Authorized
    InProgress = 5, //Preparing for sending or for delivery
    Done = 6, //The order is completed

    //Delivery Statuses
    ReadyToCollect = 8, //Order is ready to be picked up by a courier
    DeliveryInProgress = 9 //Order is being delivered
  }
}
