/*
 * Names of the WebSocket hubs as string constants. Each value equals its own identifier through
 * nameof; for example, CheckHub is "CheckHub".
 */
namespace Weltetor.Wildcat.Shared.Constants;

public static class WebSocketHubs
{
  /// <summary>
  /// Renaming any member changes its string, so code that compares against the old text no longer
  /// matches.
  /// </summary>
  public const string CheckHub = nameof(CheckHub);
  public const string CheckoutHub = nameof(CheckoutHub);
  public const string CustomerHub = nameof(CustomerHub);
  public const string GiftCardHub = nameof(GiftCardHub);
  public const string IntegrationHub = nameof(IntegrationHub);
  public const string MenuTreeHub = nameof(MenuTreeHub);
  public const string OrderHub = nameof(OrderHub);
  public const string OutletClientHub = nameof(OutletClientHub);
  public const string PaymentTerminalHub = nameof(PaymentTerminalHub);
  public const string PrinterHub = nameof(PrinterHub);
  public const string ProductHub = nameof(ProductHub);
  public const string StarCloudPrintHub = nameof(StarCloudPrintHub);
  public const string StockHub = nameof(StockHub);
  public const string TableHub = nameof(TableHub);
  public const string TicketHub = nameof(TicketHub);
  public const string WayOfPaymentHub = nameof(WayOfPaymentHub);
  public const string BroadcastMessageHub = nameof(BroadcastMessageHub);
  public const string IncrementalHub = nameof(IncrementalHub);
  public const string OutletHub = nameof(OutletHub);
  public const string BackgroundWorkerHub = nameof(BackgroundWorkerHub);
  public const string AdyenIntegrationHub = nameof(AdyenIntegrationHub);
  public const string LicenseHub = nameof(LicenseHub);
  public const string SaleGroupHub = nameof(SaleGroupHub);

  /// <summary>
  /// The underscore and suffix are part of the value, so BeaconHub_POS, BeaconHub_AOW and
  /// BeaconHub_AOA are three distinct strings.
  /// </summary>
  public const string BeaconHub_POS = nameof(BeaconHub_POS);
  public const string BeaconHub_AOW = nameof(BeaconHub_AOW);
  public const string BeaconHub_AOA = nameof(BeaconHub_AOA);

  /// <summary>
  /// The general hub has six suffixed names, each a separate string value.
  /// </summary>
  public const string GeneralHub_POS = nameof(GeneralHub_POS);
  public const string GeneralHub_Express = nameof(GeneralHub_Express);
  public const string GeneralHub_KDS = nameof(GeneralHub_KDS);
  public const string GeneralHub_AOW = nameof(GeneralHub_AOW);
  public const string GeneralHub_AOA = nameof(GeneralHub_AOA);
  public const string GeneralHub_Admin = nameof(GeneralHub_Admin);
}
