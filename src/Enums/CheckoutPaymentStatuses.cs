namespace Weltetor.Wildcat.Shared.Enums
{
  /// <summary>
  /// Values are not in declaration order, e.g. Received = 8 is listed third, so comparing with &lt;
  /// or &gt; does not follow the listed flow.
  /// </summary>
  public enum CheckoutPaymentStatuses
  {
    Created = 0,
    Processing = 1, //Added by our API after a 200 response to our API call from Z
    Received = 8, //Added by our API after a successful response from Adyen 
    Authorized = 3, //Adyen's Pre-Authorized
    CapturePending = 4, //Z's Pre-Authorized
    Captured = 5, //Actual Payment
    Canceled = 6,
    Error = 7 //Any error encountered during the process
  }
}
