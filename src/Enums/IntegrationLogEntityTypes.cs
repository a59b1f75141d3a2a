namespace Weltetor.Wildcat.Shared.Enums;

/// <summary>
/// Members are numbered by order, so new entity types must be appended at the end to keep stored
/// values stable.
/// </summary>
public enum IntegrationLogEntityTypes
{
  /// <summary>
  /// Default Value
  /// </summary>
  None,

  Company,
  Customer,
  Invoice,
  ZReport,
  Payment,
  LabourCost,
  Order,

  SettlementReport,

  /// <summary>
  /// From Integration Product Management
  /// </summary>
  Product,

  ScheduledJob,
  InvoiceTip,
  SettlementZReport,
  RaindanceReport
}
