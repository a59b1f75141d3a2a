/*
 * A [Flags] enum of integration categories with one bit each, from SalesExport 1 up to Lockers
 * 1024, so several can be combined in one mask.
 */
namespace Weltetor.Wildcat.Shared.Enums;

[Flags]
public enum IntegrationCategories
{
  None = 0,

  SalesExport = 1 << 0,
  Invoicing = 1 << 1,
  Accounting = 1 << 2,
  LabourImport = 1 << 3,
  Reporting = 1 << 4,
  Channel = 1 << 5,
  PaymentTerminal = 1 << 6,
  PMS = 1 << 7,
  CheckoutPayments = 1 << 8,
  Delivery = 1 << 9,
  Lockers = 1 << 10
}
