/*
 * Holds the fixed error identifier that TaxAmounts raises when a mandatory tax is missing.
 */
using Weltetor.Wildcat.Shared.Attributes;

namespace Weltetor.Wildcat.Shared.ValueObjects;

[ErrorCode]
public static class TaxAmountsErrorCodes
{
    public static readonly Guid MissingMandatoryTaxValues = new("07f3118c-ff31-4635-91dd-5ea9eba0d939");
}
