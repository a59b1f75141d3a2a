/*
 * Marked Obsolete; VAT is 1 and SalesTax 2, so the default value 0 matches neither.
 */
namespace Weltetor.Wildcat.Shared.Enums;

[Obsolete("SalesTax was never used this property does not need to exist")]
public enum TaxTypes
{
  VAT = 1,
  SalesTax
}
