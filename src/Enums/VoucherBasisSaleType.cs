/*
 * Net or gross selection, with explicit values keeping serialized numbers stable.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum VoucherBasisSaleType
{
    Net = 0,
    Gross = 1
}
