using Weltetor.Wildcat.Shared.Attributes;

namespace Weltetor.Wildcat.Shared.Enums;

/// <summary>
/// Values are explicit and 33 is skipped. Members with a Display attribute show that name instead
/// of the identifier.
/// </summary>
public enum IntegrationTypes
{
  Unknown = -2,
  /// <summary>
  /// The /// after a member is an ordinary trailing comment and is not attached to the member.
  /// </summary>
  Test = -1, /// Trigger the integration manually

  Caspeco = 0, /// Update Sales
  Planday = 1, /// Labour Import
  PublicApi = 2, /// Import/Export
  Fortnox = 3, /// Invoicing

  Personalkollen = 4, /// Labour Import
  [Obsolete("Mews is no longer supported")]
  Mews = 5, /// Hotel PMS
  AdyenSettlementReport = 6, /// Payment Settlement Report
  Deliverect = 7, /// Channel Manager User Interface
  EmailZReport = 8, /// Email ZReport
  Retain24 = 9, /// Sales Report
  MpsGiftCard = 10, /// Gift Cards
  Nets = 11, /// Payment Settlement Report
  Raindance = 12, /// Usage Report
  Como = 13, /// Loyalty/POS Integration
  Stammy = 14, /// Loyalty/POS Integration
  Omniboost = 15, /// Loyalty/POS Integration
  Maitres = 16,  /// Loyalty/POS Integration/Channel Manager
  Adyen = 17, /// Payment Settlement Report
  Surfboard = 18, /// Payment Settlement Report
  Wolt = 19, /// Channel Manager
  [Display(Name = "Penguin Lockers")]
  PenguinLockers = 20, /// Lockers
  ICoupon = 21, /// Loyalty/POS Integration
  EANSupport = 22, /// Product EAN Code Support
  PayAndGo = 23, /// Product EAN Code Support
  AirportLoungeReport = 24, /// Airport Lounge Report

  TableReservation = 25, /// Table Reservation
  [Obsolete]
  Kwick = 26, /// Loyalty/POS Integration
  TapToPay = 27,
  MultiCurrency = 28, /// Allows outlets to show their prices in foreign currency
  GiftCardAddOn = 29, /// Allows tenant to own their own gift card product and show as their images

  GuestGroup = 30, /// Guest grouping
  HubSpot = 31, /// Reporting/Analytic

  CapacityManagement = 32, /// Caps max orders per Outlets
  OnlineOrdering = 34, /// Payment options on AOL Check

  SwedbankPay = 35 /// Payment provider
}
