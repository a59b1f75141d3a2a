/*
 * Two int-backed enums; each defaults to its first member, Standard or Draft.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum VoucherBasisPartTypes : int
{
    Standard,
    Invoice,
    Mews
}

public enum VoucherBasisStatuses : int
{
    Draft,
    Published
}
