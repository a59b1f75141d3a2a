/*
 * Sign of a charge: None (zero), Positive or Negative.
 */
namespace Weltetor.Wildcat.Shared.Models.IntegrationLogs;

public enum Charges
{
    None,
    Positive,
    Negative
}
